/*
 * Removes an invisible wall and this trigger together when the inventory key is pressed while the
 * player's collider is inside the trigger.
 */
using UnityEngine;

public class InventoryTutorialCheck : MonoBehaviour
{
	private bool isOnRange;

	public GameObject invisWall;

	private void Start()
	{
	}

	private void Update()
	{
		// Both conditions must hold in the same frame.
		if (InputMaster.DownKeyInventory && isOnRange)
		{
			Destroy(invisWall);
			Destroy(gameObject);
		}
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			isOnRange = true;
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			isOnRange = false;
		}
	}
}
