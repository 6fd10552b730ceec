/*
 * In Awake, the object switches itself off unless GameMaster.HasPage returns true for pageNumber.
 */
using UnityEngine;

public class RoomPageDisplay : MonoBehaviour
{
    public int pageNumber;
    private void Awake()
    {
        if (!GameMaster.HasPage(pageNumber))
        {
            gameObject.SetActive(false);
        }
    }
}
