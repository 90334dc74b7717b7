using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a prize (an icon, a title and a message). Its button closes it and runs the callback the
/// prize was shown with.
/// </summary>
public class scAwardPrizesPopup : MonoBehaviour
{
    public Animator m_popupAnimator;

    public Image m_iconImage;

    public Text m_titleText;
    public Text m_messageText;

    private Action m_callback;

    public void ShowPopup(Sprite icon, Sprite secondIcon, Sprite thirdIcon, string title, bool showExtraIcons, string message, Action callback)
    {
        m_callback = callback;

        gameObject.SetActive(true);

        m_iconImage.sprite = icon;

        m_titleText.text = title;
        m_messageText.text = message;

        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("NewPopUp_In", 0);
    }

    /// <summary>
    /// The level select's skip shows its prize with no callback.
    /// </summary>
    public void ButtonClicked()
    {
        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("NewPopUp_Out", 0);

        if (m_callback != null)
        {
            m_callback();
        }
    }
}
