/// <summary>
/// The kinds of stat event; a Landed event carries PlanetTypeAndChallengeTypeStatMetaData.
/// </summary>
public enum StatEvent
{
	Landed,
	Launched
}
