using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ship's flight: it goes at speed along Direction, and Direction is bent toward each planet
/// whose gravity range it is in, the more the closer it is. The rocket flies with it (scRocket
/// checks the landing itself), and the trajectory predictor runs its steps ahead of time.
/// </summary>
public class scGravityMovement : MonoBehaviour
{
	public float speed = 10f;

	private Vector3 m_direction = Vector3.up;
	/// <summary>
	/// The flight direction, a unit vector in the x-y plane.
	/// </summary>
	public Vector3 Direction
	{
		get
		{
			return m_direction;
		}
	}

	private GameObject[] m_customDeathPoints;
	public GameObject[] CustomDeathPoints
	{
		get
		{
			return m_customDeathPoints;
		}
		set
		{
			m_customDeathPoints = value;
		}
	}

	/// <summary>
	/// How fast Direction turns toward a planet, per second, at the planet's centre; it falls
	/// off evenly to nothing at the edge of the planet's gravity range.
	/// </summary>
	private const float GRAVITY_STRENGTH = 4f;

	/// <summary>
	/// scRocket's rule for the planet just left: it stays ignored until the ship is past the
	/// larger of its gravity range and its radius + 0.3.
	/// </summary>
	private const float IGNORE_EXTRA = 0.3f;

	private bool m_movementEnabled = true;
	private scAsteroid m_ignoreAsteroid;
	private List<scAsteroid> m_asteroids;
	private Vector3 m_logicalPosition;
	private Vector3 m_lastPos;
	private Transform m_transform;

	void Awake()
	{
		m_transform = transform;
		m_logicalPosition = m_transform.position;
		m_lastPos = m_logicalPosition;
		setAngle(-m_transform.eulerAngles.z);
		setUp();
	}

	void Update()
	{
		if (m_movementEnabled)
		{
			frameMovemet(scController.DeltaTime);

			// The ship's nose (its up) follows the flight direction.
			m_transform.position = m_logicalPosition;
			m_transform.eulerAngles = new Vector3(0, 0, -Mathf.Atan2(m_direction.x, m_direction.y) * Mathf.Rad2Deg);
		}
	}

	/// <summary>
	/// The planets the flight feels are every enabled planet.
	/// </summary>
	public void setUp()
	{
		m_asteroids = scAsteroid.m_all;
	}

	/// <summary>
	/// Starts the flight from where the object is, along its up, as the rocket launches.
	/// </summary>
	public void enableGravityMovement()
	{
		m_logicalPosition = m_transform.position;
		m_lastPos = m_logicalPosition;
		setAngle(-m_transform.eulerAngles.z);
		m_movementEnabled = true;
	}

	public void disableGravityMovement()
	{
		m_movementEnabled = false;
	}

	/// <summary>
	/// The planet is neither felt nor reached until the ship is out of its range; null ignores
	/// none.
	/// </summary>
	public void setIgnoreAsteroid(scAsteroid asteroid)
	{
		m_ignoreAsteroid = asteroid;
	}

	/// <summary>
	/// Angle in degrees, clockwise from the y axis: setAngle(-eulerAngles.z) points along the
	/// object's up.
	/// </summary>
	public void setAngle(float angle)
	{
		m_direction = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0);
	}

	public void setLogicalPosition(Vector3 position)
	{
		m_logicalPosition = position;
	}

	public void setLastPos(Vector3 position)
	{
		m_lastPos = position;
	}

	public void setVisiblePosition(Vector3 position)
	{
		m_transform.position = position;
	}

	public Vector3 getLogicalPosition()
	{
		return m_logicalPosition;
	}

	/// <summary>
	/// One step of dt seconds: Direction is bent toward the planets in range, then the position
	/// moves by speed * dt along it. True when the ship has reached a planet that is not ignored.
	/// </summary>
	public bool frameMovemet(float dt)
	{
		for (int i = 0; i < m_asteroids.Count; ++i)
		{
			scAsteroid asteroid = m_asteroids[i];
			Vector3 toAsteroid = asteroid.Transform.position - m_logicalPosition;
			toAsteroid.z = 0;
			float distance = toAsteroid.magnitude;

			if (asteroid == m_ignoreAsteroid)
			{
				if (distance > Mathf.Max(asteroid.gravityRange, asteroid.getRadius() + IGNORE_EXTRA))
				{
					m_ignoreAsteroid = null;
				}
				continue;
			}

			if (distance < asteroid.gravityRange)
			{
				m_direction += toAsteroid.normalized * (GRAVITY_STRENGTH * (1 - distance / asteroid.gravityRange) * dt);
			}
		}
		m_direction.Normalize();

		m_lastPos = m_logicalPosition;
		m_logicalPosition += m_direction * (speed * dt);

		for (int i = 0; i < m_asteroids.Count; ++i)
		{
			scAsteroid asteroid = m_asteroids[i];

			if (asteroid != m_ignoreAsteroid && scGravityHelper.isInAttachDistanceToAsteroid(m_logicalPosition, asteroid.Transform.position, asteroid.getRadius()))
			{
				return true;
			}
		}

		return false;
	}
}
