using UnityEngine;

/// <summary>
/// An area of the level, a circle of m_radius in the x-y plane, that can give the camera its own
/// position and rotation while the rocket is inside. The rocket's entering and leaving are told
/// to the rocket through its camera zone delegates.
/// </summary>
public class scCameraZone : MonoBehaviour
{
	public float m_radius = 5f;

	public bool customCameraPos;
	/// <summary>
	/// A z of 0 keeps the camera's normal depth.
	/// </summary>
	public Vector3 cCameraPos;
	public bool customCameraRotation;
	public Vector3 cCameraRotation;

	private bool m_playerInMe = false;
	public bool GetPlayerInMe
	{
		get
		{
			return m_playerInMe;
		}
	}

	private scRocket m_rocket;

	void Start()
	{
		m_rocket = FindObjectOfType<scRocket>();
	}

	void Update()
	{
		bool playerInMe = Vector2.Distance(m_rocket.Transform.position, transform.position) <= m_radius;

		if (playerInMe != m_playerInMe)
		{
			m_playerInMe = playerInMe;

			if (m_playerInMe)
			{
				if (m_rocket.onEnterCameraZone != null) m_rocket.onEnterCameraZone(this);
			}
			else
			{
				if (m_rocket.onLeaveCameraZone != null) m_rocket.onLeaveCameraZone(this);
			}
		}
	}
}
