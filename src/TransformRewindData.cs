using UnityEngine;

//--The world position and rotation a rewind puts back (see TransformUtils.CloneRewind)
public class TransformRewindData
{
	public Vector3 position;
	public Quaternion rotation;
}
