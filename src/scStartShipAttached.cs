using UnityEngine;

/// <summary>
/// On the rocket: the ship starts landed on the planet it sits on, the nearest one, as a landing
/// leaves it: attached, that planet ignored by its flight, and turning with the planet.
/// </summary>
public class scStartShipAttached : MonoBehaviour
{
	public void Setup()
	{
		scAsteroid startAsteroid = null;
		float nearestDistance = 0;

		for (int i = 0; i < scAsteroid.m_all.Count; ++i)
		{
			scAsteroid asteroid = scAsteroid.m_all[i];
			float distance = Vector3.Distance(transform.position, asteroid.Transform.position);

			if (startAsteroid == null || distance < nearestDistance)
			{
				startAsteroid = asteroid;
				nearestDistance = distance;
			}
		}

		scRocket rocket = GetComponent<scRocket>();
		rocket.SetAttached(startAsteroid);
		rocket.GravityMovement.setIgnoreAsteroid(startAsteroid);
		transform.parent = startAsteroid.Transform;
	}
}
