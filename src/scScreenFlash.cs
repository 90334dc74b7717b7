using UnityEngine;

/// <summary>
/// The full-screen flash; its Animator plays the flash.
/// </summary>
public class scScreenFlash : MonoBehaviour
{
	/// <summary>
	/// Puts the flash on and leaves it on, covering the screen.
	/// </summary>
	public void FlashOnAlways()
	{
		Animator animator = GetComponent<Animator>();
		animator.enabled = true;
		animator.Play("FlashOnAlways");
	}
}
