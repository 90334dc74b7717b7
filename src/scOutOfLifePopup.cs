/*
 * Drives the out-of-lives popup: ShowPopup blocks automatic quality detection and plays the
 * opening animation, while ClosePopup plays the closing one and releases the block once. m_closing
 * keeps that pair matched, including across OnDestroy. Each frame, Update counts down from the
 * stored empty-lives time plus LIFE_RECHARGE_TIME, writes the time to both labels and the heart
 * fills, and closes the popup when the wait is over or the life system is bypassed. Watching the
 * refill video ad adds LIFE_RECHARGE_AMOUNT lives and closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class scOutOfLifePopup : MonoBehaviour
{
    public Animator m_popupAnimator;

    public Image[] m_heartFillImages;

    public Text m_timeRemainingText;
    public Text m_timeRemainingText2;

    private bool m_closing = false;

    public Text m_iapPriceText;

    private scPurchaser m_purchaser;

    private bool m_hasClickedButton = false;

    public void ShowPopup()
    {
        if (m_purchaser == null)
        {
            m_purchaser = FindObjectOfType<scPurchaser>();

            if (m_purchaser != null)
            {
                // The price is fetched only on the first show that finds a purchaser.
                m_iapPriceText.text = m_purchaser.GetLocalisedPriceForProduct(scController.BUNDLE_ID + "unlimitedlives");
            }
        }

        scAutomaticQualityDetection.BlockQualityDetection();
        gameObject.SetActive(true);

        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("OutOfLives_In", 0.0f);

        m_closing = false;

        // Reset on each showing, so the refill button works once each time the popup appears.
        m_hasClickedButton = false;
    }

    public void ClosePopup()
    {
        // Only the first close releases the block that ShowPopup took.
        if (!m_closing)
        {
            scAutomaticQualityDetection.unBlockQualityDetection();
        }
        m_popupAnimator.enabled = true;
        m_popupAnimator.CrossFade("NewPopUp_Out", 0.0f);

        m_closing = true;
    }

    void OnDestroy()
    {
        // Only an active popup that is not closing still holds the block, so no other must unblock
        // a second time.
        if (gameObject.activeInHierarchy && !m_closing)
        {
            scAutomaticQualityDetection.unBlockQualityDetection();
        }
    }


    // Update is called once per frame
    void Update()
    {
        DateTime timeRunOut = scController.GameDataInstance.GetProfileDateTime(scGameData.LIVES_EMPTY_TIME, null);

        DateTime countDownTime = timeRunOut.AddSeconds(scController.LIFE_RECHARGE_TIME);

        if (DateTime.Now < countDownTime && !scController.BypassLifeSystem)
        {
            TimeSpan timeLeft = countDownTime.Subtract(DateTime.Now);
            // Shows the minutes component and two-digit seconds; 125 seconds left reads 2:05.
            m_timeRemainingText.text = string.Format("{0}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
            m_timeRemainingText2.text = string.Format("{0}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);

            // Fraction of the wait still to go; for example, 75 of 300 seconds gives 0.25, so the
            // hearts show 0.75 full.
            float fill = (float)timeLeft.TotalSeconds / scController.LIFE_RECHARGE_TIME;
            for (int heart = 0; heart < m_heartFillImages.Length; heart++)
            {
                m_heartFillImages[heart].fillAmount = 1 - fill;
            }
        }
        else
        {
            if (!m_closing)
            {
                ClosePopup();
            }
        }
    }

    public void RefillNowClicked()
    {
        // Further clicks are ignored until the next ShowPopup.
        if (!m_hasClickedButton)
        {
            m_hasClickedButton = true;
            scFyberImplementation fyberImplementation = FindObjectOfType<scFyberImplementation>();

            if (fyberImplementation != null)
            {
                fyberImplementation.PlayVideoAd(AdFinishedCallBack, "LifeRefill");
            }
        }
    }

    public void AdFinishedCallBack()
    {
        scController.GameDataInstance.TotalLives += scController.LIFE_RECHARGE_AMOUNT;
        ClosePopup();
    }
}
