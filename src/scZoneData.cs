/// <summary>
/// One zone of Zones.json: its save ID, its 1-based number on the menu, the level file under
/// Resources/Levels/, the stars it needs and whether the build locks it. ZoneUnlocked is held in
/// memory only; the saved flag is scGameData.GetZoneUnlocked.
/// </summary>
public class scZoneData
{
	public int ZoneSaveID { get; set; }
	public int ZoneNumber { get; set; }
	public string JsonLevelFile { get; set; }
	public int RequiredStarCount { get; set; }
	public bool ZoneLockedFromBuild { get; set; }
	public bool ZoneUnlocked { get; set; }
}
