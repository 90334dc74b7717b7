/*
 * Runs the main menu scene: it plays an optional splash movie and the menu music, handles the
 * first tap on the front screen, and moves between menu screens by cross-fading two shared
 * animators, one for the menu UI and one for the camera. ChangeMenuState records the previous
 * screen and picks the transition from it, then logs screen visits. Button handlers either change
 * the state, play stand-alone animations or fade out and load another scene. Static flags survive
 * scene reloads, so the splash movie and the music intro play only once per run.
 */
using UnityEngine;
using UnityEngine.UI;
using FyberPlugin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine.EventSystems;

/// <summary>
/// Menu state lives in m_menuState, but the customisation and game store screens animate without
/// ever changing it, so the state stays Menu while they are open.
/// </summary>
public class scGlobalMenuController : MonoBehaviour
{
    /// <summary>
    /// None is never a screen of its own; it only marks "no skip requested" in m_skipToStateOnLoad.
    /// </summary>
    public enum MenuState
    {
        None,
        FrontScreen,
        ZoneSelectScreen,
        LevelSelectScreen,
        Menu,
        Settings,
        Credits
    }
    /// <summary>
    /// Static, so another scene can set it before loading the menu; Awake applies it once and
    /// resets it to None.
    /// </summary>
    public static MenuState m_skipToStateOnLoad = MenuState.None;

    public Camera m_frontPageCamera;
    public Text m_backgroundMusicVolume;
    public Text m_sfxVolume;

    public Text m_qualityTextHigh;
    public Text m_qualityTextLow;

    public Animator m_mainMenuAnimator;
    public Animator m_menuCameraAnimator;
    public Animator m_popupsAnimator;

    scController m_controller;
    public AudioClip m_menuMusicIntro;
    public AudioClip m_menuMusic;
    public AudioSource m_audioSource;
    public AudioSource BGMusic { get { return m_audioSource; } }

    public Text m_frontInstructionText;
    public Text m_zoneLockedStarAmountTextBox;

    public Text m_customisationInfoText;
    public Text m_bonusgameInfoText;

    public GameObject m_newCustomisationsUnlocked;

    public Animator m_fadeAnimator;
    public scTurnOffAnimatorWhenImageAlpha0 m_fadeTurnOffScript;

    public Animator m_customisationLockedTextAnimator;

    public scSpecialOfferPopupController m_specialOfferPopup;

    public Animator m_planetTapAnimator;

    public scAwardPrizesPopup m_awardPrizesPopup;
    public scZoneUnlockedPopupController m_zoneUnlockedPopupController;

    public Animator m_customisationHelpAnimator;
    public Animator m_bonusGameHelpAnimator;

    public GameObject m_bonusGamePopup;
    public Animator m_bonusGamePopupAnimator;

    public scCustomisationMenuAutomater m_customisationAutomater;

    public scAutomaticQualityDetection m_automaticQualityDetection;

    public scOutOfLifePopup m_outOfLifePopup;

    scScreenFlash m_screenFlash;
    scInputHandler m_inputHandler;
    scAnalyticsLogger m_analyticLogger;

    /// <summary>
    /// Minimum gap, in minutes, between special offer popups, checked against the time stored in
    /// the profile.
    /// </summary>
    double m_minsBetweenSpecialOffer = 5;

    /// <summary>
    /// Update reacts to touches only while this is FrontScreen; every scene load starts here unless
    /// a skip state is applied.
    /// </summary>
    MenuState m_menuState = MenuState.FrontScreen;
    /// <summary>
    /// Set by ChangeMenuState just before its switch, so each case can choose the animation for the
    /// screen being left.
    /// </summary>
    MenuState m_previousState = MenuState.FrontScreen;

    scMenuController m_activeController;
    public scMenuController ActiveController
    {
        get { return m_activeController; }
        set { m_activeController = value; }
    }

    scMenuPools m_menuPools;
    scLevelSelectCamera m_levelSelectCamera;

    /// <summary>
    /// Static, so the splash movie plays only on the first menu load of a run.
    /// </summary>
    static bool m_hasPlayedSyroZoSplash = false;

    /// <summary>
    /// Tells Update to swap in the looping track when the one-shot intro clip stops playing.
    /// </summary>
    bool m_isPlayingIntro = false;
    bool m_isPlayingLoop = false;
    /// <summary>
    /// Static, so later menu loads skip the intro clip and fade the loop in.
    /// </summary>
    static bool m_hasPlayedIntro = false;

    /// <summary>
    /// Looked up on first use and cached; it stays null if the scene has no logger.
    /// </summary>
    private scAnalyticsLogger AnalyticLogger
    {
        get
        {
            if (m_analyticLogger == null)
            {
                m_analyticLogger = FindObjectOfType<scAnalyticsLogger>();
            }
            return m_analyticLogger;
        }
    }
    public MenuState CurrentMenuState
    {
        get { return m_menuState; }
    }
    public scLevelSelectCamera LevelSelectCamera
    {
        get { return m_levelSelectCamera; }
    }
    public GameObject m_canvasCover;

    scUIAudio m_uiAudio;

    /// <summary>
    /// Static guard that blocks BonusGameButtonClickedLogic from running again while it is inside a
    /// call; it is cleared at the end of that same call.
    /// </summary>
    static bool m_hasClicked = false;
    bool m_hasClickedBonusGameButton = false;

    /// <summary>
    /// Forwards to whichever sub-menu set itself as active; with none set, the press is ignored.
    /// </summary>
    public void BackButtonClicked()
    {
        if (m_activeController != null)
        {
            m_activeController.BackButtonClicked();
        }
    }

    /// <summary>
    /// Setup order matters: the scene references are found first, the skip state is applied before
    /// the volume boxes and music, and the game data is saved on every menu load.
    /// </summary>
    void Awake()
    {
        m_inputHandler = FindObjectOfType<scInputHandler>();
        m_screenFlash = FindObjectOfType<scScreenFlash>();

        m_uiAudio = FindObjectOfType<scUIAudio>();

        // On the first load a cover hides the menu until the movie has played; later loads only
        // run the fade-in.
        if (!m_hasPlayedSyroZoSplash)
        {
            m_canvasCover.SetActive(true);
            StartCoroutine(ShowVideoAfterDelay());
        }
        else
        {
            //fade in at start
            m_fadeAnimator.enabled = true;
        }

        if (m_frontInstructionText != null)
        {
            // Any collected star means the player has progress, so the prompt offers to continue
            // instead of begin.
            if (scController.GameDataInstance.TotalStarsCollected > 0)
            {
                m_frontInstructionText.text = LocalisationSystem.Instance.GetText("TITLE_CONTINUE");
            }
            else
            {
                m_frontInstructionText.text = LocalisationSystem.Instance.GetText("TITLE_BEGIN");
            }
        }


        scController.GameDataInstance.SaveGameDataToFile();

        m_menuPools = new scMenuPools();

        m_controller = FindObjectOfType<scController>();

        if (m_controller == null)
        {
            Debug.LogError("Error: Missing scController in scGlobalMenuController!");
        }

        //set up levelselectcamera
        m_levelSelectCamera = m_frontPageCamera.gameObject.transform.parent.gameObject.GetComponent<scLevelSelectCamera>();
        if (m_levelSelectCamera == null)
        {
            // The camera helper is taken from the front camera's parent if it has one there,
            // otherwise it is added to the camera itself.
            m_levelSelectCamera = m_frontPageCamera.gameObject.AddComponent<scLevelSelectCamera>();
        }

        // Only ZoneSelectScreen and Menu jump their animators straight to the end pose with a
        // zero-length cross-fade. Any other skip state goes only through ChangeMenuState, and
        // FrontScreen does nothing because it already equals the starting state.
        if (m_skipToStateOnLoad != MenuState.None)
        {
            switch (m_skipToStateOnLoad)
            {
                case MenuState.ZoneSelectScreen:

                    m_mainMenuAnimator.enabled = true;
                    m_mainMenuAnimator.CrossFade("LevelSelectIn", 0);

                    m_menuCameraAnimator.enabled = true;
                    m_menuCameraAnimator.CrossFade("ZoneSelectPosition", 0);
                    break;

                case MenuState.Menu:
                    m_mainMenuAnimator.enabled = true;
                    m_mainMenuAnimator.CrossFade("MainMenuIn", 0);

                    m_menuCameraAnimator.enabled = true;
                    m_menuCameraAnimator.CrossFade("MainMenuPosition", 0);
                    break;
            }

            ChangeMenuState(m_skipToStateOnLoad);

            // Cleared so that the next normal load of this scene starts at the front screen.
            m_skipToStateOnLoad = MenuState.None;
        }

        UpdateMusicVolumeBoxes();
        UpdateQualityText();

        if (m_audioSource != null)
        {
            // The leveled music value divided by ten gives a 0 to 1 volume, for example 7 becomes
            // 0.7.
            m_audioSource.volume = scController.GameDataInstance.GetMusicLeveled() / 10f;
            m_audioSource.Play();
        }

        RefreshNewIndicator();

        // The intro clip plays once without looping; Update then starts the loop clip when it
        // ends.
        if (!m_hasPlayedIntro)
        {
            m_audioSource.clip = m_menuMusicIntro;
            m_audioSource.volume = scController.GameDataInstance.GetMusicLeveled() / 10f;
            m_audioSource.loop = false;
            m_audioSource.Play();
            m_isPlayingIntro = true;
            m_hasPlayedIntro = true;
        }
        else
        {
            m_audioSource.clip = m_menuMusic;
            m_audioSource.Play();
            // Restarted at zero volume so that fadeInRoutine can raise it to the saved level.
            m_audioSource.volume = 0;

            FadeAudioIn(m_audioSource, scController.GameDataInstance.GetMusicLeveled() / 10f);
        }

        SetInfoPopupTexts();
    }



    void Start()
    {
        StartCoroutine(BlockAutoQualityForAbit());
    }

    /// <summary>
    /// Keeps automatic quality detection off for the first 250 rendered frames after the scene
    /// starts, while the menu is still loading and animating.
    /// </summary>
    IEnumerator BlockAutoQualityForAbit()
    {
        scAutomaticQualityDetection.BlockQualityDetection();

        // Counts frames rather than seconds, so the block is shorter on a fast device than on a
        // slow one.
        for (int frame = 0; frame < 250; ++frame)
        {
            
            yield return new WaitForEndOfFrame();  // let coroutine skip to next frame without waiting in real time.
        }

        scAutomaticQualityDetection.unBlockQualityDetection();
    }


    void SetInfoPopupTexts()
    {
        // Each info panel is the first localised line, three blank line breaks, then the second
        // line and a trailing line break.
        m_customisationInfoText.text = LocalisationSystem.Instance.GetText("TEXT_CUSTOMISATIONINFO1") + Environment.NewLine + Environment.NewLine + Environment.NewLine + LocalisationSystem.Instance.GetText("TEXT_CUSTOMISATIONINFO2") + Environment.NewLine;
        m_bonusgameInfoText.text = LocalisationSystem.Instance.GetText("TEXT_BONUSINFO1") + Environment.NewLine + Environment.NewLine + Environment.NewLine + LocalisationSystem.Instance.GetText("TEXT_BONUSINFO2") + Environment.NewLine;
    }

    void FadeAudioIn(AudioSource audio, float maxVolume)
    {
        StartCoroutine(fadeInRoutine(audio, maxVolume));
    }

    /// <summary>
    /// Waits one frame so the canvas cover is drawn before the movie starts, then sets the static
    /// flag and hands over to ContinueAfterDelay.
    /// </summary>
    IEnumerator ShowVideoAfterDelay()
    {
        yield return new WaitForEndOfFrame();
        Handheld.PlayFullScreenMovie("SyroZoSplash.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        m_hasPlayedSyroZoSplash = true;

        StartCoroutine(ContinueAfterDelay());
    }

    /// <summary>
    /// After one more frame, takes the cover away and enables the menu, camera and fade animators
    /// so the menu animates in.
    /// </summary>
    IEnumerator ContinueAfterDelay()
    {
        yield return new WaitForEndOfFrame();
        m_canvasCover.SetActive(false);

        m_menuCameraAnimator.enabled = true;
        m_mainMenuAnimator.enabled = true;

        //fade in main menu
        m_fadeAnimator.enabled = true;
    }

    /// <summary>
    /// Raises the volume every 0.15 seconds by 10.05 times the controller's frame time, capped at
    /// maxVolume. With a frame time of 0.016 each step adds about 0.16, so reaching 0.7 takes five
    /// steps, about 0.75 seconds.
    /// </summary>
    IEnumerator fadeInRoutine(AudioSource audio, float maxVolume)
    {

        if (audio != null)
        {
            while (audio.volume < maxVolume)
            {

                float newVolume = audio.volume + 10.05f * scController.DeltaTime;
                audio.volume = Mathf.Min(maxVolume, newVolume);
                yield return new WaitForSeconds(0.15f);
            }
        }
    }

    void Update()
    {
        // Once the looping clip is playing, isPlaying stays true and the clip is not restarted.
        if (m_isPlayingIntro && !m_isPlayingLoop)
        {
            if (!m_audioSource.isPlaying)
            {
                m_audioSource.clip = m_menuMusic;
                m_audioSource.loop = true;
                m_audioSource.Play();
            }
        }

        // The first tap sets the state directly, so ChangeMenuState does not run: no visit is
        // logged and m_previousState stays FrontScreen.
        if (m_menuState == MenuState.FrontScreen && m_inputHandler.getScreenIsTouched())
        {
            //start animation
            m_mainMenuAnimator.enabled = true;
            m_mainMenuAnimator.CrossFade("Intro_TapToStart_Out", 0);

            m_menuCameraAnimator.enabled = true;
            m_menuCameraAnimator.CrossFade("TapToStart_To_MainMenu", 0);

            CheckShouldShowSpecialOfferPopup();

            m_menuState = MenuState.Menu;
        }
    }

    /// <summary>
    /// Does nothing when asked for the current state. Otherwise it records the old state, plays any
    /// transition that depends on it, stores the new state and logs the visit.
    /// </summary>
    public void ChangeMenuState(MenuState _state)
    {
        if (m_menuState != _state)
        {
            m_previousState = m_menuState;

            switch (_state)
            {
                case MenuState.ZoneSelectScreen:

                    // Coming back from level select needs its own camera move; arriving from the
                    // main menu relies on the animation ChangeToZoneSelect has already started.
                    if (m_previousState == MenuState.LevelSelectScreen)
                    {
                        m_menuCameraAnimator.enabled = true;
                        m_menuCameraAnimator.CrossFade("LevelSelect_To_ZoneSelect", 0);
                    }

                    // Runs on every arrival at zone select, so a newly unlocked zone is announced
                    // when the player reaches this screen.
                    CheckNeedToNotifyZoneUnlocked();
                    
                    break;

                case MenuState.LevelSelectScreen:

                    if (m_previousState == MenuState.ZoneSelectScreen)
                    {
                        m_menuCameraAnimator.enabled = true;
                        m_menuCameraAnimator.CrossFade("ZoneSelect_To_LevelSelect", 0);
                    }
                    else if (m_previousState == MenuState.FrontScreen)
                    {
                        m_mainMenuAnimator.enabled = true;
                        m_mainMenuAnimator.CrossFade("LevelSelectIn", 0);

                        m_menuCameraAnimator.enabled = true;
                        m_menuCameraAnimator.CrossFade("LevelSelectPosition", 0);
                    }

                    break;

                case MenuState.Menu:

                    // Settings changes are written to disk only when leaving Settings for Menu.
                    if (m_previousState == MenuState.Settings)
                    {
                        //save settings
                        scController.GameDataInstance.SaveGameDataToFile();
                    }
                    else if (m_previousState == MenuState.ZoneSelectScreen)
                    {
                        m_menuCameraAnimator.enabled = true;
                        m_menuCameraAnimator.CrossFade("ZoneSelect_To_MainMenu", 0);
                        m_mainMenuAnimator.enabled = true;
                        m_mainMenuAnimator.CrossFade("LevelSelectOut", 0);
                    }

                    // The badge is refreshed and the special offer may roll on every arrival at
                    // Menu.
                    RefreshNewIndicator();

                    CheckShouldShowSpecialOfferPopup();

                    break;

                case MenuState.Credits:
                    m_mainMenuAnimator.enabled = true;
                    m_mainMenuAnimator.CrossFade("SettingsOut_2", 0);

                    m_menuCameraAnimator.enabled = true;
                    m_menuCameraAnimator.CrossFade("Settings_To_Credits", 0);
                    break;

                case MenuState.Settings:

                    if (m_previousState == MenuState.Credits)
                    {
                        m_mainMenuAnimator.enabled = true;
                        m_mainMenuAnimator.CrossFade("CreditsOut", 0);

                        m_menuCameraAnimator.enabled = true;
                        m_menuCameraAnimator.CrossFade("Credits_To_Settings", 0);
                    }

                    break;
            }

            m_menuState = _state;

            // The profile key is "VisitedScreen" followed by the state name, for example
            // "VisitedScreenCredits"; the first visit is logged once and the key is saved.
            if (!scController.GameDataInstance.GetProfileBool("VisitedScreen" + m_menuState))
            {
                AnalyticLogger.LogEvent(scAnalyticsLogger.EventCategory.ScreenStats, m_menuState.ToString(), scAnalyticsLogger.EventLable.VisitedForFirstTime);
                scController.GameDataInstance.SetProfileBoolAndSave("VisitedScreen" + m_menuState, true);
            }

            // Logged on every state change, including the first one.
            AnalyticLogger.LogEvent(scAnalyticsLogger.EventCategory.ScreenStats, m_menuState.ToString(), scAnalyticsLogger.EventLable.Visited);

        }
    }

    public void RefreshNewIndicator()
    {
        // Shows the badge while the game data still flags new unlocks;
        // CustomisationScreenButtonPressed clears that flag.
        m_newCustomisationsUnlocked.SetActive(scController.GameDataInstance.NewUnlocks);
    }

    /// <summary>
    /// Needs at least one star and more than five minutes since the last recorded offer time. If it
    /// was last shown at 10:00, any check after 10:05 may roll for it.
    /// </summary>
    public void CheckShouldShowSpecialOfferPopup()
    {
        if (scController.GameDataInstance.TotalStarsCollected > 0 &&
             DateTime.Now > scController.GameDataInstance.GetProfileDateTime(scGameData.TIME_LAST_SPECIAL_OFFER_SHOWED).AddMinutes(m_minsBetweenSpecialOffer))
        {
            // The integer overload excludes the upper bound, so with m_perc at 5 the result is 0
            // to 4 and only 1 shows the popup, a one-in-five chance. A value of 1 or less never
            // shows it.
            int randomNum = UnityEngine.Random.Range(0, m_perc);

            if (randomNum == 1)
            {
                StartCoroutine(ShowSpecialOfferPopupAfterDelay());
            }
        }
    }


    /// <summary>
    /// Public, so the chance divisor can be set in the inspector.
    /// </summary>
    public int m_perc = 5;

    /// <summary>
    /// Checks the state again after the delay, so the popup is dropped if the player has left the
    /// main menu by then.
    /// </summary>
    IEnumerator ShowSpecialOfferPopupAfterDelay()
    {
        yield return new WaitForSeconds(1.5f);

        if (m_menuState == MenuState.Menu)
        {
            m_specialOfferPopup.ShowPopUp();
        }
    }

    /// <summary>
    /// Hides the locked-item text if it was shown, then reloads the saved ship customisation so any
    /// unsaved preview is dropped.
    /// </summary>
    public void RestoreActualShipCustomisation()
    {
        if (scCustomisationButton.m_lockedTextPreviouslyEnable)
        {
            m_customisationLockedTextAnimator.CrossFade("LockedText_Out", 0);
            scCustomisationButton.m_lockedTextPreviouslyEnable = false;
        }

        scPlayerCustomisationStorer.LoadSaveData();
    }

    public void PlayLevelToLoadLevelAnimation()
    {
        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("LevelSelected", 0);
    }

    /// <summary>
    /// Plays its own main-menu-to-settings animations first, because the Settings case in
    /// ChangeMenuState only animates when coming from Credits.
    /// </summary>
    public void ChangeToSettings()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("MainMenuOut_To_SettingsIn", 0);


        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("MainMenu_To_Settings", 0);


        ChangeMenuState(MenuState.Settings);
    }

    /// <summary>
    /// The credits animations are played inside the Credits case of ChangeMenuState.
    /// </summary>
    public void ChangeToCredits()
    {
        ChangeMenuState(MenuState.Credits);
    }
    public void CreditsBack()
    {
        ChangeMenuState(MenuState.Settings);
    }

    /// <summary>
    /// Plays the settings exit animations; the Menu state change then saves the settings.
    /// </summary>
    public void SettingsBackButtonPressed()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("SettingsOut", 0);

        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("Settings_To_MainMenu", 0);

        ChangeToMenu();
    }

    public void ChangeToMenu()
    {
        ChangeMenuState(MenuState.Menu);
    }

    /// <summary>
    /// Plays the main-menu-to-zone-select animations here, since the ZoneSelectScreen case only
    /// animates when coming from level select.
    /// </summary>
    public void ChangeToZoneSelect()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("MainMenuOut_To_ZoneSelectIn", 0);

        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("MainMenu_To_ZoneSelect", 0);

        ChangeMenuState(MenuState.ZoneSelectScreen);
    }

    public void PlanetTapped()
    {
        m_planetTapAnimator.enabled = true;
        m_planetTapAnimator.CrossFade("PlanetTap", 0);
    }

    /// <summary>
    /// Reloads the LevelSelect scene after the save is deleted, so every object starts again from
    /// fresh data.
    /// </summary>
    public void DeleteDataPressed()
    {
        scGameData.DeleteSaveData();

        SceneManager.LoadScene("LevelSelect");
    }

    public void UnlockAllPressed()
    {
        scController.GameDataInstance.UnlockAll();

        SceneManager.LoadScene("LevelSelect");
    }

    /// <summary>
    /// With lives left or the life system bypassed, resumes the last level played. With no last
    /// level and no stars it starts the tutorial in zone 1, and otherwise it opens zone select.
    /// With no lives it shows the out-of-life popup.
    /// </summary>
    public void ContinueButtonPressed()
    {
        if (scController.GameDataInstance.TotalLives > 0 || scController.BypassLifeSystem)
        {
            string lastPlayedLevel = scController.GameDataInstance.LastLevelPlayed;

            if (lastPlayedLevel != null && lastPlayedLevel != string.Empty)
            {
                StartCoroutine(GoToLevelAfterFade(lastPlayedLevel, scController.GameDataInstance.LastZonePlayed));
            }
            else if (scController.GameDataInstance.TotalStarsCollected == 0)
            {
                // Stored as the last level, so the next Continue press resumes the tutorial if the
                // player leaves it.
                scController.GameDataInstance.LastZonePlayed = 1;
                scController.GameDataInstance.LastLevelPlayed = "LevelTutorialScene";
                StartCoroutine(GoToLevelAfterFade("LevelTutorialScene", 1));
            }
            else
            {
                m_mainMenuAnimator.enabled = true;
                m_mainMenuAnimator.CrossFade("MainMenuOut_To_ZoneSelectIn", 0);

                m_menuCameraAnimator.enabled = true;
                m_menuCameraAnimator.CrossFade("MainMenu_To_ZoneSelect", 0);

                ChangeToZoneSelect();
            }
        }
        else
        {
            ShowOutOfLifePopup();
        }
    }

    public void ShowOutOfLifePopup()
    {
        m_outOfLifePopup.ShowPopup();
    }

    public void ZoneUnlockedContinueButtonPressed()
    {
        m_popupsAnimator.enabled = true;
        m_popupsAnimator.CrossFade("ZoneUnlockedOut", 0);
    }

    /// <summary>
    /// Fades audio and screen, waits just under a second for the fade, then builds the zone's level
    /// order and loads the level scene. The turn-off script is disabled so the faded image stays on
    /// screen until the scene changes.
    /// </summary>
    IEnumerator GoToLevelAfterFade(string level, int lastZoneID)
    {
        m_controller.FadeAudioOut(m_audioSource);

        m_fadeTurnOffScript.enabled = false;
        m_fadeAnimator.enabled = true;
        m_fadeAnimator.CrossFade("FadeOut", 0);
        yield return new WaitForSeconds(0.99f);

        m_screenFlash.FlashOnAlways();

        //Populate the level order
        List<string> levelorder = GetLevelOrderForZone(scController.GameDataInstance.GetZoneData(lastZoneID).JsonLevelFile);
        scController.SetLevelOrder(levelorder);

        // Index of the level in its zone's order, or 0 when it is not found. With the order A, B,
        // C and level B this gives 1.
        int levelNum = 0;
        for (int i = 0; i < levelorder.Count; ++i)
        {
            if (levelorder[i] == level)
            {
                levelNum = i;
                break;
            }
        }

        // Zone numbers start at 1 while the menu's zone index starts at 0, so zone 3 is stored as
        // 2.
        int lastZoneIndex = scController.GameDataInstance.GetZoneData(lastZoneID).ZoneNumber - 1;
        m_controller.SetLastSelectedZoneOnMenu(lastZoneIndex);
        scController.setLevel(levelNum);

        SceneManager.LoadScene(level);
    }

    //involves two buttons, refactored into a logic function
    public static void BonusGameButtonClickedLogic(bool playaudio, bool requiresTokens = true)
    {
        if (scController.GameDataInstance.TotalTokens > 0 || !requiresTokens)
        {
            if (!m_hasClicked)
            {
                m_hasClicked = true;

                scUIAudio audioscript = FindObjectOfType<scUIAudio>();
                if (audioscript != null)
                {
                    if (requiresTokens && playaudio)
                    {
                        audioscript.PlayTokenSpendSFX();
                    }
                }
                if (requiresTokens)
                {
                    scController.GameDataInstance.TotalTokens--;
                }
                scUnlockCollectable.BonusGameSetup();
                SceneManager.LoadScene("BonusGame0");
                m_hasClicked = false;
            }
        }
    }

    static IEnumerator LoadBonusGameAfterAudioFinishes(AudioSource audio)
    {
        while (audio.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        SceneManager.LoadScene("BonusGame0");
        m_hasClicked = false;
    }

    /// <summary>
    /// Opens the bonus game window and, on the first visit only, shows the help popup and saves
    /// that it was seen.
    /// </summary>
    public void BonusGameWindowButtonClicked()
    {
        m_bonusGamePopupAnimator.enabled = true;

        m_bonusGamePopup.SetActive(true);

        if (!scController.GameDataInstance.GetProfileBool(scGameData.FIRST_TIME_BONUS_SCREEN))
        {
            ShowBonusGameHelpPopup();
            scController.GameDataInstance.SetProfileBoolAndSave(scGameData.FIRST_TIME_BONUS_SCREEN, true);
        }
    }

    /// <summary>
    /// This per-instance flag is never cleared here, so the button works once per menu load, and
    /// only with a token to spend. The sound plays at click time, which is why the logic call
    /// passes playaudio false.
    /// </summary>
    public void BonusGameButtonClicked()
    {
        if (!m_hasClickedBonusGameButton && scController.GameDataInstance.TotalTokens > 0)
        {
            m_hasClickedBonusGameButton = true;

            FindObjectOfType<scUIAudio>().PlayTokenSpendSFX();

            StartCoroutine(GoToLevelAfterFade(BonusGameButtonClickedStarter));
        }
    }

    /// <summary>
    /// Passes playaudio false because BonusGameButtonClicked has already played the token sound.
    /// </summary>
    void BonusGameButtonClickedStarter()
    {
        BonusGameButtonClickedLogic(false,true);
    }

    /// <summary>
    /// Same fade as the level overload, but it turns the fade object on first and runs the callback
    /// instead of loading a level.
    /// </summary>
    IEnumerator GoToLevelAfterFade(scFyberImplementation.AdFinishedCallBack fadeEndCB)
    {
        m_controller.FadeAudioOut(m_audioSource);

        m_fadeAnimator.gameObject.SetActive(true);
        m_fadeTurnOffScript.enabled = false;
        m_fadeAnimator.enabled = true;
        m_fadeAnimator.CrossFade("FadeOut", 0);
        yield return new WaitForSeconds(0.99f);

        m_screenFlash.FlashOnAlways();

        fadeEndCB();
    }


    /// <summary>
    /// Reads Levels/&lt;levelData&gt; from Resources and registers each entry's data under its
    /// scene name. It returns the scene names, not the level names, in file order. The resource
    /// must exist, because a null asset makes the text read throw.
    /// </summary>
    public static List<string> GetLevelOrderForZone(string levelData)
    {
        List<string> levelNames = new List<string>();

        TextAsset txt = (TextAsset)Resources.Load("Levels/" + levelData);
        JSONNode node = JSON.Parse(txt.text);
        JSONArray entries = node["Levels"].AsArray;
        for (int i = 0; i < entries.Count; i++)
        {
            string level = entries[i]["LevelName"];
            string scene = entries[i]["LevelScene"];
            string bgMusic = entries[i]["BackgroundMusic"];
            string chal = entries[i]["Challenge"];
            scJSONLevelData data = new scJSONLevelData();
            data.Level = level;
            data.Scene = scene;
            data.BackgroudMusic = bgMusic;
            data.Challenge = chal;
            scController.AddLevelData(scene, data);

            levelNames.Add(scene);
        }

        return levelNames;
    }

    /// <summary>
    /// The four volume handlers keep both volumes within 0 to 10 and refresh the text boxes and
    /// music volume after each change.
    /// </summary>
    public void BGVolumeIncrease()
    {
        if (scController.GameDataInstance.BackgroundMusicVolume < 10)
        {
            scController.GameDataInstance.BackgroundMusicVolume++;

            UpdateMusicVolumeBoxes();
        }
    }

    public void BGVolumeDecrease()
    {
        if (scController.GameDataInstance.BackgroundMusicVolume > 0)
        {
            scController.GameDataInstance.BackgroundMusicVolume--;

            UpdateMusicVolumeBoxes();
        }
    }

    public void SFXVolumeIncrease()
    {
        if (scController.GameDataInstance.SFXVolume < 10)
        {
            scController.GameDataInstance.SFXVolume++;

            UpdateMusicVolumeBoxes();
        }
    }

    public void SFXVolumeDecrease()
    {
        if (scController.GameDataInstance.SFXVolume > 0)
        {
            scController.GameDataInstance.SFXVolume--;

            UpdateMusicVolumeBoxes();
        }
    }

    void UpdateMusicVolumeBoxes()
    {
        if (m_backgroundMusicVolume != null)
        {
            // Music volume is reapplied only when the music text box exists, so volume changes are
            // heard live on the settings screen.
            m_backgroundMusicVolume.text = string.Empty + scController.GameDataInstance.BackgroundMusicVolume;

            if (m_audioSource != null)
            {
                m_audioSource.volume = scController.GameDataInstance.GetMusicLeveled() / 10f;
            }
        }
        if (m_sfxVolume != null)
        {
            m_sfxVolume.text = string.Empty + scController.GameDataInstance.SFXVolume;
        }
    }

    /// <summary>
    /// Quality has two settings: an increase jumps straight to High and a decrease straight to 0,
    /// and each change refreshes the quality-dependent objects.
    /// </summary>
    public void QualityIncreased()
    {
        if (scController.GameDataInstance.Quality < (int)QualityLevels.High)
        {
            scController.GameDataInstance.Quality = (int)QualityLevels.High;
            UpdateQualityText();

            m_automaticQualityDetection.UpdateAll();
        }
    }
    public void QualityDecreased()
    {
        if (scController.GameDataInstance.Quality > 0)
        {
            scController.GameDataInstance.Quality = 0;
            UpdateQualityText();

            m_automaticQualityDetection.UpdateAll();
        }
    }

    public void UpdateQualityText()
    {
        // Quality 0 shows the low label; any other value shows the high one.
        if (scController.GameDataInstance.Quality == 0)
        {
            m_qualityTextHigh.gameObject.SetActive(false);
            m_qualityTextLow.gameObject.SetActive(true);
        }
        else
        {
            m_qualityTextHigh.gameObject.SetActive(true);
            m_qualityTextLow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks the zones in list order and announces only the first one that is unlocked but not yet
    /// notified, then stops. Save ID 1 is never announced.
    /// </summary>
    void CheckNeedToNotifyZoneUnlocked()
    {
        List<scZoneData> allzones = scController.GameDataInstance.GetAllZoneData();

        for (int i = 0; i < allzones.Count; ++i)
        {
            scZoneData zone = allzones[i];
            // A zone counts when it is flagged unlocked or when the total stars reach its
            // requirement.
            if (zone.ZoneUnlocked ||
                scController.GameDataInstance.TotalStarsCollected >= zone.RequiredStarCount)
            {
                if (!scController.GameDataInstance.GetZoneUnlockedNotified(zone.ZoneSaveID) &&
                     zone.ZoneSaveID != 1)
                {
                    // Marked as notified before the popup shows, so the zone is announced only
                    // once even if the popup is closed.
                    scController.GameDataInstance.SetZoneUnlockedNotified(zone.ZoneSaveID);

                    // Passes -1 when this is the last zone or the next one is locked from the
                    // build, so the popup has no next target to show.
                    int starsForNextZone = -1;
                    if (i + 1 < allzones.Count)
                    {
                        scZoneData nextzone = allzones[i + 1];
                        if (!nextzone.ZoneLockedFromBuild)
                        {
                            starsForNextZone = nextzone.RequiredStarCount;
                        }
                    }

                    m_zoneUnlockedPopupController.ShowPopup(zone.ZoneNumber, starsForNextZone);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks a random unlocked model, trail and material and stores each as both the selected and
    /// the last unlocked choice. Each category must have at least one unlocked item, because an
    /// empty list makes the index lookup throw.
    /// </summary>
    public void RandomiseButtonClicked()
    {
        if (scCustomisationButton.m_lockedTextPreviouslyEnable)
        {
            m_customisationLockedTextAnimator.CrossFade("LockedText_Out", 0);
            scCustomisationButton.m_lockedTextPreviouslyEnable = false;
        }

        //randomise the item
        List<scItemKing.Items> allmodels = scItemKing.GetAllUnlockedItemsOfCategory(CustomisationCategory.Model);
        List<scItemKing.Items> alltrails = scItemKing.GetAllUnlockedItemsOfCategory(CustomisationCategory.Trail);
        List<scItemKing.Items> allmaterials = scItemKing.GetAllUnlockedItemsOfCategory(CustomisationCategory.Material);

        // Random.Range with integers excludes the upper bound, so the index always lies within the
        // list.
        scPlayerCustomisationStorer.m_selectedShipModel = scItemKing.GetResourceName(allmodels[UnityEngine.Random.Range(0, allmodels.Count)]);
        scPlayerCustomisationStorer.m_lastUnlockedSelectedShipModel = scPlayerCustomisationStorer.m_selectedShipModel;

        scPlayerCustomisationStorer.m_selectedShipTrail = scItemKing.GetResourceName(alltrails[UnityEngine.Random.Range(0, alltrails.Count)]);
        scPlayerCustomisationStorer.m_lastUnlockedselectedShipTrail = scPlayerCustomisationStorer.m_selectedShipTrail;

        scPlayerCustomisationStorer.m_selectedShipMaterial = scItemKing.GetResourceName(allmaterials[UnityEngine.Random.Range(0, allmaterials.Count)]);
        scPlayerCustomisationStorer.m_lastUnlockedselectedShipMaterial = scPlayerCustomisationStorer.m_selectedShipMaterial;

        scPlayerCustomisationStorer.CustomisationEdited(true);

        scCustomisationButton.buttonClickedCallBack(true);
    }


    public void CustomisationHelpButtonClicked()
    {
        m_uiAudio.PlayButtonClicked();
        ShowCustomisationHelpPopup();

    }


    /// <summary>
    /// The popup object is activated before the cross-fade, because an inactive object's animator
    /// cannot play.
    /// </summary>
    void ShowCustomisationHelpPopup()
    {
        m_customisationHelpAnimator.enabled = true;
        m_customisationHelpAnimator.gameObject.SetActive(true);
        m_customisationHelpAnimator.CrossFade("InformationPoup_In", 0);
    }

    public void CloseCustomisationHelpPopup()
    {
        m_customisationHelpAnimator.enabled = true;
        m_customisationHelpAnimator.CrossFade("InformationPoup_Out", 0);
        m_uiAudio.PlayButtonClicked();
    }

    public void BonusGameHelpButtonClicked()
    {
        m_uiAudio.PlayButtonClicked();
        ShowBonusGameHelpPopup();
    }


    void ShowBonusGameHelpPopup()
    {
        m_bonusGameHelpAnimator.enabled = true;
        m_bonusGameHelpAnimator.gameObject.SetActive(true);
        m_bonusGameHelpAnimator.CrossFade("InformationPoup_In", 0);
    }

    public void CloseBonusGameHelpPopup()
    {
        m_uiAudio.PlayButtonClicked();
        m_bonusGameHelpAnimator.enabled = true;
        m_bonusGameHelpAnimator.CrossFade("InformationPoup_Out", 0);
    }

    /// <summary>
    /// Clears the new-unlocks flag on entry, so the next RefreshNewIndicator hides the badge. The
    /// help popup is shown only on the first visit.
    /// </summary>
    public void CustomisationScreenButtonPressed()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("MainMenuOut_To_CustomisationIn", 0);

        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("MainMenu_To_Customisation", 0);

        // Switches the locked-item text off at once and clears the shared flag, so the back button
        // does not play its out animation.
        m_customisationLockedTextAnimator.CrossFade("LockedText_Off", 0);
        scCustomisationButton.m_lockedTextPreviouslyEnable = false;

        scController.GameDataInstance.NewUnlocks = false;

        if (!scController.GameDataInstance.GetProfileBool(scGameData.FIRST_TIME_CUSTOMISATION_SCREEN))
        {
            ShowCustomisationHelpPopup();
            scController.GameDataInstance.SetProfileBoolAndSave(scGameData.FIRST_TIME_CUSTOMISATION_SCREEN, true);
        }
    }

    /// <summary>
    /// Refreshes the badge, then reloads the saved customisation so that a previewed but unsaved
    /// ship is dropped.
    /// </summary>
    public void CustomisationBackButtonPressed()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("CustomisationOut", 0);

        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("Customisation_To_MainMenu", 0);

        RefreshNewIndicator();

        RestoreActualShipCustomisation();
    }

    public void GameStoreButtonPressed()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("MainMenuOut_To_GameStoreIn", 0);

        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("MainMenu_To_GameStore", 0);
    }

    public void GameStoreBackButtonPressed()
    {
        m_mainMenuAnimator.enabled = true;
        m_mainMenuAnimator.CrossFade("GameStoreOut", 0);

        m_menuCameraAnimator.enabled = true;
        m_menuCameraAnimator.CrossFade("GameStore_To_MainMenu", 0);

        RefreshNewIndicator();
    }

    /// <summary>
    /// The four pool methods forward to the scMenuPools instance created in Awake, so they must not
    /// be called before Awake has run.
    /// </summary>
    public scMenuItem GetItemFromPool(string key)
    {
        return m_menuPools.GetItemFromPool(key);
    }

    public void AddToPool(scMenuItem menuItem, string key)
    {
        m_menuPools.AddToPool(menuItem, key);
    }

    public scMenuPoint GetMenuPointFromPool()
    {
        return m_menuPools.GetMenuPointFromPool();
    }

    public void AddMenuPointToPool(scMenuPoint point)
    {
        m_menuPools.AddMenuPointToPool(point);
    }

}
