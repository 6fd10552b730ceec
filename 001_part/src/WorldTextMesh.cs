/*
 * Shows the text stored under an identifier on a tk2d text mesh, fading it in, holding it, then
 * fading it out. The semaphore counts calls still in progress, so overlapping calls share the mesh
 * and only the last one to finish fades it out and hides it.
 */
using UnityEngine;
using System.Collections;

public class WorldTextMesh : MonoBehaviour
{
    private tk2dTextMesh textMesh;
    /// <summary>
    /// Counts display calls that have not yet passed their hold time.
    /// </summary>
    private int semaphore = 0;

    void Awake()
    {
        this.textMesh = this.GetComponent<tk2dTextMesh>();
    }
	
    public void DisplayText(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration)
    {
        this.StartCoroutine(this.DisplayTextCoroutine(identifier, fadeInDuration, fadeOutDuration, clearDuration));
    }

    public IEnumerator DisplayTextCoroutine(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration)
    {
        semaphore += 1;

        // A lookup that yields no string is replaced by empty text and logged as an error.
        textMesh.text = GameMaster.textDisplay.textDictionary[identifier] as string;
        if (textMesh.text == null)
        {
            textMesh.text = "";
            Debug.LogError("Text at this identifier does not exist.");
        }
        textMesh.GetComponent<Renderer>().enabled = true;

        var alpha = this.textMesh.color.a;
        while (alpha < 1)
        {
            // The fade-in starts from the current alpha: with fadeInDuration 0.5, alpha gains 2
            // per second.
            alpha += Mathf.Min(Time.deltaTime / fadeInDuration, 1 - this.textMesh.color.a);
            this.textMesh.color = new Color(1, 1, 1, alpha);
            yield return null;
        }

        yield return new WaitForSeconds(clearDuration);

        semaphore -= 1;
        // While a newer call is still running, the text stays up; only the last call fades it.
        if (semaphore == 0)
        {
            while (alpha > 0)
            {
                // A call that starts during the fade-out takes over, and this one quits.
                if (semaphore > 0)
                    yield break;
                alpha -= Mathf.Min(Time.deltaTime / fadeOutDuration, this.textMesh.color.a);
                this.textMesh.color = new Color(1, 1, 1, alpha);
                yield return null;
            }
            // The renderer is hidden only if no call started during the fade-out.
            if (semaphore == 0)
                textMesh.GetComponent<Renderer>().enabled = false;
        }
    }
}
