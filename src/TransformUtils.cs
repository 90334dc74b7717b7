/*
 * Copies a Transform's current values into data objects, giving callers a snapshot that keeps its
 * values after the Transform later moves.
 */
using UnityEngine;

public static class TransformUtils
{
	public static TransformData Clone(this Transform transform)
	{
		TransformData transformData = new TransformData
		{
			position = transform.position,
			localPosition = transform.localPosition,
			rotation = transform.rotation,
			localRotation = transform.localRotation,
			localScale = transform.localScale,
			parent = transform.parent
		};
		return transformData;
	}

	/// <summary>
	/// Keeps only world position and rotation, while Clone also captures local values, local scale
	/// and the parent reference.
	/// </summary>
	public static TransformRewindData CloneRewind(this Transform transform)
	{
		TransformRewindData transformRewindData = new TransformRewindData
		{
			position = transform.position,
			rotation = transform.rotation
		};
		return transformRewindData;
	}
}
