using UnityEngine;

/// <summary>
/// A planet that is gone once the ship launches from it.
/// </summary>
public class scExplodingPlanet : MonoBehaviour
{
	/// <summary>
	/// Hides the planet; it leaves scAsteroid.m_all as it is disabled.
	/// </summary>
	public void doDestroy()
	{
		gameObject.SetActive(false);
	}
}
