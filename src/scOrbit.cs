using UnityEngine;

/// <summary>
/// Moves its object round a circle about m_centre in the x-y plane, starting where the object
/// is placed. The move is added to the position each frame, so other moves still add to it.
/// </summary>
public class scOrbit : MonoBehaviour
{
	public Vector3 m_centre;
	/// <summary>
	/// Degrees per second; positive is anticlockwise.
	/// </summary>
	public float m_speed;

	private float m_angle;
	private float m_orbitRadius;
	private Vector3 m_orbitPosition;
	private Vector3 m_frameShift = Vector3.zero;
	private Transform m_transform;

	void Awake()
	{
		m_transform = transform;
		m_orbitPosition = m_transform.position;

		float x = m_orbitPosition.x - m_centre.x;
		float y = m_orbitPosition.y - m_centre.y;
		m_orbitRadius = Mathf.Sqrt(x * x + y * y);
		m_angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
	}

	void Update()
	{
		m_angle += m_speed * scController.DeltaTime;

		Vector3 newPosition = m_orbitPosition;
		newPosition.x = m_centre.x + Mathf.Cos(m_angle * Mathf.Deg2Rad) * m_orbitRadius;
		newPosition.y = m_centre.y + Mathf.Sin(m_angle * Mathf.Deg2Rad) * m_orbitRadius;

		m_frameShift = newPosition - m_orbitPosition;
		m_orbitPosition = newPosition;

		m_transform.position += m_frameShift;
	}

	/// <summary>
	/// How far the orbit moved the object in the last frame.
	/// </summary>
	public Vector3 FrameShift()
	{
		return m_frameShift;
	}
}
