using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sits in the BonusGame0 scene. The pickups fill the tallies below (scUnlockCollectable clears
/// them in BonusGameSetup before the scene loads); when the ship lands on the level-end planet
/// the end screen shows them and then returns to the main menu.
/// </summary>
public class scEndOfBonusGame : MonoBehaviour
{
    public static List<scItemKing.Items> m_itemsCollectedLastGame = new List<scItemKing.Items>();
    public static List<PowerupType> m_powerupsCollectedLastGame = new List<PowerupType>();
    /// <summary>
    /// Lives pickups collected; each one gave 3 lives.
    /// </summary>
    public static int m_numOfLivesCollected = 0;

    public GameObject m_endScreen;
    public Text m_itemsText;
    public Text m_powerupsText;
    public Text m_livesText;

    /// <summary>
    /// Seconds the end screen shows before the main menu loads.
    /// </summary>
    public float m_timeBeforeReturn = 5f;

    private scController m_controller;
    private bool m_shown = false;
    private bool m_newUnlocksRaised = false;

    void Start()
    {
        m_controller = FindObjectOfType<scController>();
        m_endScreen.SetActive(false);
    }

    void Update()
    {
        // An item unlocked here raises the menu's "new unlocks" badge, even if the game is left
        // before its end.
        if (!m_newUnlocksRaised && m_itemsCollectedLastGame.Count > 0)
        {
            m_newUnlocksRaised = true;
            scController.GameDataInstance.NewUnlocks = true;
        }

        if (!m_shown && m_controller.getLevelCompleted())
        {
            Show();
        }
    }

    private void Show()
    {
        m_shown = true;

        // The camera's end zoom would hand over to the controller's next level; the bonus game
        // returns to the main menu instead.
        FindObjectOfType<scCameraController>().enabled = false;

        string items = string.Empty;
        for (int i = 0; i < m_itemsCollectedLastGame.Count; ++i)
        {
            if (i > 0)
            {
                items += "\n";
            }
            items += scItemKing.GetResourceName(m_itemsCollectedLastGame[i]);
        }

        string powerups = string.Empty;
        for (int i = 0; i < m_powerupsCollectedLastGame.Count; ++i)
        {
            if (i > 0)
            {
                powerups += "\n";
            }
            powerups += m_powerupsCollectedLastGame[i].ToString();
        }

        m_itemsText.text = items;
        m_powerupsText.text = powerups;
        m_livesText.text = string.Empty + m_numOfLivesCollected;

        m_endScreen.SetActive(true);

        StartCoroutine(ReturnAfterDelay());
    }

    private IEnumerator ReturnAfterDelay()
    {
        yield return new WaitForSeconds(m_timeBeforeReturn);
        scCancelLaunch.ReturnToMainMenuLogic();
    }
}
