using UnityEngine;

/// <summary>
/// The player's finger, read from the mouse: button 0 down is a touch.
/// </summary>
public class scInputHandler : MonoBehaviour
{
	public bool getScreenIsTouched()
	{
		return Input.GetMouseButton(0);
	}

	/// <summary>
	/// True only in the frame the finger is lifted.
	/// </summary>
	public bool getTouchedReleased()
	{
		return Input.GetMouseButtonUp(0);
	}

	public Vector2 getTouchPos()
	{
		return Input.mousePosition;
	}
}
