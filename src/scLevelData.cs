/// <summary>
/// One level's saved record, keyed by its scene name. A new record has nothing collected,
/// unlocked or completed and no attempts counted.
/// </summary>
public class scLevelData
{
	public string UniqueID { get; private set; }
	public int StarsCollected { get; set; }
	public bool LevelUnlocked { get; set; }
	public bool LevelCompleted { get; set; }
	public int NumberOfAttemptsBeforeLevelCompleted { get; set; }
	public bool ChallengeCompleted { get; set; }
	public bool HasRevealedChallenge { get; set; }

	public scLevelData(string uniqueID)
	{
		UniqueID = uniqueID;
	}
}
