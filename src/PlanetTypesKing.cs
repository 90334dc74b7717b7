/// <summary>
/// Holds the kinds of planet. A planet is Normal unless its inspector says otherwise.
/// </summary>
public class PlanetTypesKing
{
	public enum PlanetTypes
	{
		Normal,
		DeathPlanet,
		ExplodingPlanet,
		LevelEndPlanet,
		Satellite
	}
}
