using System;
using UnityEngine;

/// <summary>
/// Popup holding an offer: the main menu's special offer, or the free power-ups offer the action
/// menu shows after a death. Showing an offer stores the time it was shown, which the callers read
/// to space the offers out.
/// </summary>
public class scSpecialOfferPopupController : MonoBehaviour
{
    public enum OfferType
    {
        SpecialOffer,
        FreePowerups
    }

    public Animator m_popupAnimator;

    //--The content of each offer; only the loaded one is shown
    public GameObject m_specialOfferContent;
    public GameObject m_freePowerupsContent;

    private OfferType m_offerType = OfferType.SpecialOffer;

    //--Selects the offer the next ShowPopUp shows
    public void PreLoadPopup(OfferType offerType)
    {
        m_offerType = offerType;
    }

    public void ShowPopUp()
    {
        gameObject.SetActive(true);

        m_specialOfferContent.SetActive(m_offerType == OfferType.SpecialOffer);
        m_freePowerupsContent.SetActive(m_offerType == OfferType.FreePowerups);

        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("NewPopUp_In", 0);

        if (m_offerType == OfferType.FreePowerups)
        {
            scController.GameDataInstance.SetProfileDateTime(scGameData.TIME_LAST_FREE_POWERUP_SHOWED, DateTime.Now);
        }
        else
        {
            scController.GameDataInstance.SetProfileDateTime(scGameData.TIME_LAST_SPECIAL_OFFER_SHOWED, DateTime.Now);
        }
    }
}
