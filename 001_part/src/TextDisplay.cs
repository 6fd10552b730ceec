using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the text of the chosen language. It registers itself with GameMaster, loads the language
/// saved in PlayerPrefs and reloads its dictionary whenever the language is changed.
/// </summary>
public class TextDisplay : MonoBehaviour
{
    public enum Language
    {
        ENGLISH, PORTUGUESE, RUSSIAN
    };
    public static Language gameLanguage;

    [Tooltip("One language file per language, in the order of Language. Each line is key=text.")]
    public TextAsset[] languageFiles;

    [HideInInspector]
    public Hashtable textDictionary;

    [Tooltip("Screen text that DisplayText shows; it fades the way a WorldTextMesh fades its own.")]
    public WorldTextMesh screenText;
    [Tooltip("Renderer of the bar behind the screen text.")]
    public Renderer blackBar;

    private void Awake()
    {
        // A copy in a reloaded title scene goes with its destroyed GameMaster, so the first one stays.
        if (GameMaster.textDisplay == null)
        {
            GameMaster.textDisplay = this;
        }
        // A missing preference reads as 0, which is English.
        gameLanguage = (Language)PlayerPrefs.GetInt("Language");
        LoadLanguage();
    }

    /// <summary>
    /// Steps the language by step and wraps around at both ends, so -1 from English gives Russian.
    /// Callers read the new text straight afterwards.
    /// </summary>
    public void ChangeLanguage(int step)
    {
        int count = languageFiles.Length;
        gameLanguage = (Language)((((int)gameLanguage + step) % count + count) % count);
        LoadLanguage();
    }

    /// <summary>
    /// Lines without "=" are skipped. A missing key later reads as null from the Hashtable.
    /// </summary>
    private void LoadLanguage()
    {
        textDictionary = new Hashtable();
        foreach (string line in languageFiles[(int)gameLanguage].text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
            {
                textDictionary[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
            }
        }
    }

    /// <summary>
    /// Shows the text of identifier on the screen text: fade in, hold for clearDuration, fade out.
    /// </summary>
    public void DisplayText(string identifier, float fadeInDuration, float fadeOutDuration, float clearDuration)
    {
        screenText.DisplayText(identifier, fadeInDuration, fadeOutDuration, clearDuration);
    }

    /// <summary>
    /// Fades the bar in over duration seconds; a later bar call takes over from the current alpha.
    /// </summary>
    public void DisplayBlackBar(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(FadeBar(1, duration));
    }

    public void HideBlackBar(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(FadeBar(0, duration));
    }

    IEnumerator FadeBar(float target, float duration)
    {
        float start = blackBar.material.color.a;
        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            blackBar.material.color = new Color(0, 0, 0, Mathf.Lerp(start, target, time / duration));
            yield return null;
        }
        blackBar.material.color = new Color(0, 0, 0, target);
    }
}
