/*
 * Swaps the face texture on this object's material by expression name, and registers itself as
 * GameMaster.playerFacialAnimations in Awake.
 */
using UnityEngine;

public class PlayerFacialAnimations : MonoBehaviour
{
    [System.Serializable]
    public class FacialExpression
    {
        public string name;
        public Texture2D texture;
    }
    public FacialExpression[] facialExpressions;


    void Awake()
    {
        GameMaster.playerFacialAnimations = this;
    }


    public void ChangeExpression(string expressionName)
    {
        bool found = false;
        foreach (FacialExpression newFace in facialExpressions)
        {
			// The loop doesn't stop at a match, so with duplicate names the last one wins.
			// Renderer.material gives this object its own material copy.
			if (newFace.name == expressionName)
            {
			    GetComponent<Renderer>().material.mainTexture = newFace.texture;
                found = true;
            }
        }
        if(!found)
        {
            Debug.LogWarning("Facial expression " + expressionName + " does not exist.");
        }
    }
}
