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
    //--Room for two more icons, shown only when asked for
    public Image m_secondIconImage;
    public Image m_thirdIconImage;

    public Text m_titleText;
    public Text m_messageText;

    private Action m_callback;

    public void ShowPopup(Sprite icon, Sprite secondIcon, Sprite thirdIcon, string title, bool showExtraIcons, string message, Action callback)
    {
        m_callback = callback;

        gameObject.SetActive(true);

        m_iconImage.sprite = icon;
        m_secondIconImage.sprite = secondIcon;
        m_thirdIconImage.sprite = thirdIcon;
        m_secondIconImage.gameObject.SetActive(showExtraIcons);
        m_thirdIconImage.gameObject.SetActive(showExtraIcons);

        m_titleText.text = title;
        m_messageText.text = message;

        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("NewPopUp_In", 0);
    }

    /// <summary>
    /// The callback is taken before it runs, so a second tap can't run it again.
    /// </summary>
    public void ButtonClicked()
    {
        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("NewPopUp_Out", 0);

        Action callback = m_callback;
        m_callback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
