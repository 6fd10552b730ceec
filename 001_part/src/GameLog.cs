/*
 * Builds a timestamped action history in memory, and on each AddToLog call writes the whole
 * history to actionLog.txt in the persistent data folder.
 */
using UnityEngine;
using System.IO;

public class GameLog : MonoBehaviour {
    TextAsset log;

    string internalLog;
    void Awake () {
        internalLog = "";
    }

    public void AddToLog (string item) {
        string path = Application.persistentDataPath + "/actionLog.txt";

        // Each entry is the seconds since startup, a tab, the item and a newline.
        internalLog = internalLog + Time.realtimeSinceStartup + "\t" + item + "\n";
        
        // This StreamWriter constructor overwrites the file, so the full history is written out
        // again on every call.
        StreamWriter writer = new StreamWriter(path);
        Debug.Log("Logging:\n" + Time.realtimeSinceStartup + "\t" + item);
        writer.WriteLine(internalLog);
        writer.Close();
    }
}
