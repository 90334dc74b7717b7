/// <summary>
/// The three power-ups. scUnlockCollectable picks one with Random.Range(1, 4), so Boost, Rewind
/// and SuperTrajectoryPredictor must stay 1, 2 and 3; the names are also used in profile keys.
/// </summary>
public enum PowerupType
{
    None = 0,
    Boost = 1,
    Rewind = 2,
    SuperTrajectoryPredictor = 3
}
