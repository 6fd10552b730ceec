/*
 * Base for the demo scenes: after timeToNextScene seconds it loads nextScene through GameMaster
 * and fades the listed audio sources out.
 */
using UnityEngine;
using System.Collections;

public class DemoTemplate : MonoBehaviour
{
    public float timeToNextScene;
    public string nextScene;
    public AudioSource[] audios;

    private void Awake()
    {
        this.Invoke("GoToNextScene", this.timeToNextScene);
    }

    private void GoToNextScene()
    {
        GameMaster.LoadLevel(this.nextScene, Color.black, 1, 1, false);
        StartCoroutine(FadeOutAudios());
    }

    private IEnumerator FadeOutAudios()
    {
        // The fade starts from 1, not from each source's current volume, and reaches 0 after about
        // one second.
        var progress = 1f;
        while (progress > 0f)
        {
            progress -= Mathf.Min(Time.deltaTime, progress);
            foreach (AudioSource audio in this.audios)
                audio.volume = progress;
            yield return null;
        }
    }
}
