/*
 * Shows the player's life count, or, when none are left, the countdown to the next recharge. It
 * hides itself when the life system is bypassed at Start or unlimited lives are owned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class scTotalLivesDisplay : MonoBehaviour
{
    public Text m_totalLives;
    private int m_previousLives = 0;

    // Use this for initialization
    void Start()
    {
        if (scController.BypassLifeSystem)
        {
            gameObject.SetActive(false);
        }
        else
        {
            UpdateText();
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateText();
    }

    void UpdateText()
    {
        if (m_totalLives != null)
        {
            int numLives = scController.GameDataInstance.TotalLives;
            if (numLives > 0)
            {
                // The count is rewritten only when it changes; resetting m_previousLives to 0
                // while lives are empty forces the new count to be written when lives return, so
                // going from 0 to 3 writes 3.
                if (numLives != m_previousLives)
                {
                    m_totalLives.text = string.Empty + numLives;
                    m_previousLives = numLives;
                }
            }
            else
            {
                m_previousLives = 0;
                DateTime timeRunOut = scController.GameDataInstance.GetProfileDateTime(scGameData.LIVES_EMPTY_TIME, null);
                DateTime countDownTime = timeRunOut.AddSeconds(scController.LIFE_RECHARGE_TIME);
                TimeSpan timeLeft = countDownTime.Subtract(System.DateTime.Now);
                m_totalLives.text = string.Format("{0}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
            }

            if (scController.GameDataInstance.HasUnlimitedLives)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
