using UnityEngine;

/// <summary>
/// On each ship model: the parts of the model the rocket customises and uses.
/// </summary>
public class scRocketCustomisationLinks : MonoBehaviour
{
	public MeshRenderer[] m_additionalRenderers;
	public Animator[] m_animators;
	public Collider m_boxCollider;
	/// <summary>
	/// Where this ship touches a planet, when not at the rocket's own position.
	/// </summary>
	public GameObject m_customAttachPositionObject;
	public GameObject[] m_deathPoints;
	public MeshRenderer m_renderer;
	public SkinnedMeshRenderer m_skinnedMeshRenderer;
}
