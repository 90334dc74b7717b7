/*
 * Events and transactions each go to the log as one space-separated line; both LogEvent overloads
 * end in the string one, with the enum overload passing its action's name, so EventAction.General
 * logs as General.
 */
using UnityEngine;

/// <summary>
/// Analytics have no service here: each event and transaction is written with Debug.Log.
/// </summary>
public class scAnalyticsLogger : MonoBehaviour
{
	public enum EventCategory
	{
		LevelStats,
		PowerupStats,
		ScreenStats
	}

	public enum EventAction
	{
		General
	}

	public enum EventLable
	{
		BoostUsed,
		FirstTimeBoostUsed,
		FirstTimeLevelPlayed,
		FirstTimePredictorUsed,
		FirstTimeRewindUsed,
		LevelBegan,
		LevelSkippedOnLevelSelect,
		PredictorUsed,
		RewindUsed,
		Visited,
		VisitedForFirstTime
	}

	/// <summary>
	/// A call without a value logs 0, as in "Analytics: LevelStats General LevelBegan 0".
	/// </summary>
	public void LogEvent(EventCategory category, string action, EventLable lable, int value = 0)
	{
		Debug.Log("Analytics: " + category + " " + action + " " + lable + " " + value);
	}

	public void LogEvent(EventCategory category, EventAction action, EventLable lable, int value)
	{
		LogEvent(category, action.ToString(), lable, value);
	}

	public void LogTransaction(string transactionID, double price)
	{
		Debug.Log("Analytics transaction: " + transactionID + " " + price);
	}
}
