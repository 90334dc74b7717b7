using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns off the Animator on this object once its Image has faded to fully clear (alpha 0), so a
/// finished fade stops animating. Whoever starts a fade from clear turns this off first.
/// </summary>
public class scTurnOffAnimatorWhenImageAlpha0 : MonoBehaviour
{
    private Image m_image;
    private Animator m_animator;

    void Awake()
    {
        m_image = GetComponent<Image>();
        m_animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (m_image.color.a <= 0f)
        {
            m_animator.enabled = false;
        }
    }
}
