using UnityEngine;

/// <summary>
/// Turns its object about its forward (z) axis: a planet's turning, or a laser's rotor.
/// </summary>
public class scVisualRotate : MonoBehaviour
{
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float m_rotationSpeed;

	private bool m_paused = false;
	private Transform m_transform;

	void Awake()
	{
		m_transform = transform;
	}

	void Update()
	{
		if (!m_paused)
		{
			m_transform.RotateAround(m_transform.position, m_transform.forward, m_rotationSpeed * scController.DeltaTime);
		}
	}

	/// <summary>
	/// A paused rotation holds still, as the planet does while the player aims.
	/// </summary>
	public void setPause(bool pause)
	{
		m_paused = pause;
	}
}
