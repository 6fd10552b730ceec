using UnityEngine;

/// <summary>
/// The three save slots of the title menu. Each slot keeps its stage in PlayerPrefs ("save1" to
/// "save3") and its pages ("save1Page1" to "save1Page6"). Nothing writes a slot yet, so a slot that
/// was never written reads as the prologue.
/// </summary>
public static class SaveGame
{
    public enum Stage
    {
        PROLOGUE
    };
    public static Stage save1;
    public static Stage save2;
    public static Stage save3;
    /// <summary>
    /// The selected slot, 1 to 3. The title menu sets it before it continues or erases a slot.
    /// </summary>
    public static int currentSave;

    public static void Load()
    {
        save1 = (Stage)PlayerPrefs.GetInt("save1");
        save2 = (Stage)PlayerPrefs.GetInt("save2");
        save3 = (Stage)PlayerPrefs.GetInt("save3");
    }

    /// <summary>
    /// The label of a stage in the current language, from the key "m_stage" and the stage number.
    /// </summary>
    public static string StageName(Stage stage)
    {
        return GameMaster.textDisplay.textDictionary["m_stage" + (int)stage] as string;
    }

    /// <summary>
    /// Only the prologue's scene is known; any other stage gives an empty name.
    /// </summary>
    public static string StageSceneName(Stage stage)
    {
        if (stage == Stage.PROLOGUE)
        {
            return "15a_quarto";
        }
        return "";
    }

    public static void LoadPages()
    {
        for (int i = 1; i <= 6; i++)
        {
            if (PlayerPrefs.GetInt("save" + currentSave + "Page" + i) == 1)
            {
                GameMaster.GivePage(i);
            }
        }
    }

    public static void EraseSave()
    {
        PlayerPrefs.DeleteKey("save" + currentSave);
        for (int i = 1; i <= 6; i++)
        {
            PlayerPrefs.DeleteKey("save" + currentSave + "Page" + i);
        }
    }
}
