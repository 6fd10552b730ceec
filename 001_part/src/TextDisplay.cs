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

    private void Awake()
    {
        GameMaster.textDisplay = this;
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
}
