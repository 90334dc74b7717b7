/// <summary>
/// The graphics quality as saved in scGameData.Quality (the settings store 0 for low, 2 for high).
/// </summary>
public enum QualityLevels
{
    Low = 0,
    Medium = 1,
    High = 2
}
