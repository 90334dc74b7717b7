using UnityEngine;

public static class scTrailCustomisationHelper
{
	/// <summary>
	/// Keeps the trail part at the ship's position.
	/// </summary>
	public static void ApplyTrailFrameCustomiastion(scTrailCustomisation trailCustomisation, Transform shipTransform)
	{
		trailCustomisation.transform.position = shipTransform.position;
	}
}
