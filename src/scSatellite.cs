using UnityEngine;

/// <summary>
/// A satellite planet has two states; each landing on it switches to the other.
/// </summary>
public class scSatellite : MonoBehaviour
{
	public bool m_switchedOn = false;

	public void switchState()
	{
		m_switchedOn = !m_switchedOn;
	}
}
