using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Records the rocket's start and each of its launches: where, facing which way, and when.
/// </summary>
public class scPlayerRecorder : MonoBehaviour
{
	private Vector3 m_startPosition;
	private Vector3 m_startEulerAngles;

	private List<Vector3> m_launchPositions = new List<Vector3>();
	private List<Vector3> m_launchEulerAngles = new List<Vector3>();
	private List<float> m_launchTimes = new List<float>();

	public void setup(Vector3 position, Vector3 eulerAngles)
	{
		m_startPosition = position;
		m_startEulerAngles = eulerAngles;

		m_launchPositions.Clear();
		m_launchEulerAngles.Clear();
		m_launchTimes.Clear();
	}

	public void addLaunch(Vector3 position, Vector3 eulerAngles, float time)
	{
		m_launchPositions.Add(position);
		m_launchEulerAngles.Add(eulerAngles);
		m_launchTimes.Add(time);
	}
}
