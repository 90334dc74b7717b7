using UnityEngine;

//--A transform's values kept apart from the transform, so they can be put back later (see TransformUtils.Clone)
public class TransformData
{
	public Vector3 position;
	public Vector3 localPosition;
	public Quaternion rotation;
	public Quaternion localRotation;
	public Vector3 localScale;
	public Transform parent;
}
