using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces a zone that has just been unlocked and how many stars the next zone needs. The
/// menu's ZoneUnlockedContinueButtonPressed plays "ZoneUnlockedOut" on the same animator to close it.
/// </summary>
public class scZoneUnlockedPopupController : MonoBehaviour
{
    public Animator m_popupAnimator;

    public Text m_zoneNumberText;
    public Text m_starsForNextZoneText;

    //--The line about the next zone, hidden when there is none to tell of (starsForNextZone -1)
    public GameObject m_nextZoneInfo;

    public void ShowPopup(int zoneNumber, int starsForNextZone)
    {
        gameObject.SetActive(true);

        m_zoneNumberText.text = string.Empty + zoneNumber;

        m_nextZoneInfo.SetActive(starsForNextZone != -1);
        m_starsForNextZoneText.text = string.Empty + starsForNextZone;

        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("ZoneUnlockedIn", 0);
    }
}
