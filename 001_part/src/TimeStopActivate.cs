using UnityEngine;

public class TimeStopActivate : Activable {

	//comuincates between time stop source and time stop potential ojbects

	public static bool stopEnabled = true;

	/// <summary>
	/// Toggles the global pause; while disabled it retries every second until allowed.
	/// </summary>
	public override void Activate()
    {
		if(stopEnabled)
		{
			if(TimeStopObject.isPaused)
			{
				TimeStopObject.Resume();
			}
			else
			{
				TimeStopObject.Stop();
			}
		}
		else
        {
			Invoke("Activate", 1);
        }
	}
}
