using UnityEngine;

public class scEndOfRoundScreen : MonoBehaviour
{
	/// <summary>
	/// The analytics name of a level, for example "Level_1_3" for level 3 of zone 1.
	/// </summary>
	public static string GetAnalyticsEventNameCurrentLevel(int level, int zone)
	{
		return "Level_" + zone + "_" + (level + 1);
	}
}
