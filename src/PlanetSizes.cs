/// <summary>
/// A planet's size class; smaller planets wobble harder when the ship lands (scRocket).
/// </summary>
public enum PlanetSizes
{
	Small,
	Medium,
	Large
}
