using UnityEngine;

public static class scGravityHelper
{
	/// <summary>
	/// The ship can land once it is at or inside the planet's radius.
	/// </summary>
	public static bool isInAttachDistanceToAsteroid(Vector3 shipPos, Vector3 asteroidPos, float radius)
	{
		return Vector3.Distance(shipPos, asteroidPos) <= radius;
	}
}
