using UnityEngine;

/// <summary>
/// Marks a trail part whose position scTrailCustomisationHelper sets each frame from the ship.
/// </summary>
public class scTrailCustomisation : MonoBehaviour
{
}
