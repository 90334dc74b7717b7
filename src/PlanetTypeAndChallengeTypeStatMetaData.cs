/// <summary>
/// What a Landed stat event carries: the type of the planet landed on and its challenge name.
/// </summary>
public class PlanetTypeAndChallengeTypeStatMetaData
{
	public PlanetTypesKing.PlanetTypes m_planetType;
	public string m_planetChallengeType;
}
