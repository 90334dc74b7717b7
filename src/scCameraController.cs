using UnityEngine;

/// <summary>
/// The Main Camera's component for a level: it sets the legacy camera logic up and runs it each
/// frame, then the zoom through the level-end planet once the level is completed.
/// </summary>
public class scCameraController : scLegacyCameraController
{
	private scScreenFlash m_cameraScreenFlash;
	private scController m_gameController;

	/// <summary>
	/// The screen flash handed to the camera logic.
	/// </summary>
	public scScreenFlash m_screenFlash
	{
		get
		{
			return m_cameraScreenFlash;
		}
	}

	void Start()
	{
		m_gameController = FindObjectOfType<scController>();
		m_cameraScreenFlash = FindObjectOfType<scScreenFlash>();

		// CameraSetup finds the rocket as the target and the level-end planet as the start
		// object; the nulls keep those, so the camera starts at the end planet and pans to the
		// rocket.
		CameraSetup(FindObjectOfType<scInputHandler>(), m_gameController, m_cameraScreenFlash);
		SetInitalValues(null, null, null);
	}

	void LateUpdate()
	{
		if (m_gameController.getLevelCompleted())
		{
			cameraEndControl();
		}
		else
		{
			CameraMoveLogic();
		}
	}

	public bool GetCanControl()
	{
		return getCanControl();
	}
}
