/// <summary>
/// The graphics quality as saved in scGameData.Quality (the settings store 0 for low, 2 for high).
/// </summary>
public enum QualityLevels
{
    High = 2
}
