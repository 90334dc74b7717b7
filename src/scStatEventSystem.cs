using UnityEngine;

/// <summary>
/// Stat events have no service here: each one is written to the log.
/// </summary>
public static class scStatEventSystem
{
	public static void StatEventHappened(StatEvent statEvent, object metaData)
	{
		Debug.Log("StatEvent: " + statEvent);
	}
}
