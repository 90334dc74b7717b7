using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A planet. The ship lands on it once inside its radius and is bent toward it inside its
/// gravity range. Every enabled planet is in m_all.
/// </summary>
public class scAsteroid : MonoBehaviour
{
	public static List<scAsteroid> m_all = new List<scAsteroid>();

	public float radius;
	public float gravityRange;
	public PlanetSizes planetSize;
	public PlanetTypesKing.PlanetTypes planetType;
	/// <summary>
	/// The name of the level's challenge this planet belongs to, reported with each landing.
	/// </summary>
	public string m_challengePlanetType;

	/// <summary>
	/// Where the camera goes while the ship is landed here; a z of 0 keeps the camera's depth.
	/// </summary>
	public bool m_hasCustomCamera;
	public Vector3 m_customCameraPos;
	public bool m_hasCustomCameraRotation;
	public Vector3 m_customCameraRotation;

	/// <summary>
	/// The landing wobble moves the planet along the landing direction by up to WOBBLE_DISTANCE
	/// units per unit of amplitude, swinging WOBBLE_FREQUENCY radians per second and dying away
	/// over WOBBLE_TIME seconds.
	/// </summary>
	private const float WOBBLE_DISTANCE = 0.1f;
	private const float WOBBLE_FREQUENCY = 25f;
	private const float WOBBLE_TIME = 0.5f;

	private Transform m_transform;
	public Transform Transform
	{
		get
		{
			return m_transform;
		}
	}

	private scVisualRotate m_rotateComponent;
	public scVisualRotate RotateComponent
	{
		get
		{
			return m_rotateComponent;
		}
	}

	private scOrbit m_orbitComponent;
	public scOrbit OrbitComponent
	{
		get
		{
			return m_orbitComponent;
		}
	}

	private scExplodingPlanet m_explodingPlanetComponent;
	public scExplodingPlanet ExplodingPlanetComponent
	{
		get
		{
			return m_explodingPlanetComponent;
		}
	}

	void Awake()
	{
		m_transform = transform;
		m_rotateComponent = GetComponent<scVisualRotate>();
		m_orbitComponent = GetComponent<scOrbit>();
		m_explodingPlanetComponent = GetComponent<scExplodingPlanet>();
	}

	void OnEnable()
	{
		m_all.Add(this);
	}

	void OnDisable()
	{
		m_all.Remove(this);
	}

	/// <summary>
	/// A death planet's trigger collider meeting a ship's collider is a crash (scRocket.m_all maps
	/// the ship's collider to its rocket).
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (planetType == PlanetTypesKing.PlanetTypes.DeathPlanet && scRocket.m_all.ContainsKey(other))
		{
			FindObjectOfType<scController>().death(true);
		}
	}

	public float getRadius()
	{
		return radius;
	}

	public PlanetTypesKing.PlanetTypes getPlanetType()
	{
		return planetType;
	}

	public bool getHasCustomCamera()
	{
		return m_hasCustomCamera;
	}

	public Vector3 getCustomCameraPos()
	{
		return m_customCameraPos;
	}

	public bool getHasCustomCameraRotation()
	{
		return m_hasCustomCameraRotation;
	}

	public Vector3 getCustomCameraRotation()
	{
		return m_customCameraRotation;
	}

	/// <summary>
	/// The planet is knocked along direction and swings back to rest. The offset is added and
	/// taken back each frame, so it adds to any orbit movement and leaves the planet where it was.
	/// </summary>
	public void DoWobble(Vector3 direction, float amplitude)
	{
		StartCoroutine(Wobble(direction.normalized, amplitude));
	}

	private IEnumerator Wobble(Vector3 direction, float amplitude)
	{
		float time = 0;
		Vector3 lastOffset = Vector3.zero;

		while (time < WOBBLE_TIME)
		{
			time += scController.DeltaTime;

			float fade = Mathf.Max(1 - time / WOBBLE_TIME, 0);
			Vector3 offset = direction * (amplitude * WOBBLE_DISTANCE * Mathf.Sin(time * WOBBLE_FREQUENCY) * fade);

			m_transform.position += offset - lastOffset;
			lastOffset = offset;

			yield return null;
		}

		m_transform.position -= lastOffset;
	}
}
