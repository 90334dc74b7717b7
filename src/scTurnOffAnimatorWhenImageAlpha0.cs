using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns off the Animator on this object once its Image has faded to fully clear (alpha 0), so a
/// finished fade stops animating. Only a fade that reaches 0 counts: an Image resting at 0 while a
/// fade in starts (the action menu opening) keeps its Animator.
/// </summary>
public class scTurnOffAnimatorWhenImageAlpha0 : MonoBehaviour
{
    private Image m_image;
    private Animator m_animator;
    private float m_lastAlpha;

    void Awake()
    {
        m_image = GetComponent<Image>();
        m_animator = GetComponent<Animator>();
        m_lastAlpha = m_image.color.a;
    }

    void Update()
    {
        float alpha = m_image.color.a;
        if (alpha <= 0f && m_lastAlpha > 0f)
        {
            m_animator.enabled = false;
        }
        m_lastAlpha = alpha;
    }
}
