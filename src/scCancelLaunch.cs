/*
 * Runs the in-level touch controls and the pause or action menu for the rocket. While the rocket
 * is attached, holding the screen shows a touch-hold marker after 0.4 s and a trajectory preview
 * after 0.5 s, and a stored touch position outside the marker's safe area cancels the launch. Once
 * the rocket is detached, a short swipe on release spends a boost. Update runs this each frame
 * from touch timers and first-frame flags that its release branch resets. The public button
 * handlers pause, resume, restart or leave the level and spend predictor, rewind and boost
 * powerups. m_blockTouchThisFrame stops a menu tap or a launch from also counting as a boost
 * swipe.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class scCancelLaunch : MonoBehaviour {

    public Animator m_actionMenuAnimator;
    public scActionMenu m_actionMenu;
    public GameObject pauseMenu;
    /// <summary>
    /// Input source read by Update, taken from the main camera in Start.
    /// </summary>
    private scInputHandler theInput;
    private scRocket theRocket;
    private scBoostTutorialController m_boostTutorialController;
    /// <summary>
    /// Seconds the screen has been held while the rocket is attached; once it reaches timeToActive
    /// the trajectory preview is drawn each frame. Reset to zero on release.
    /// </summary>
    private float touchTime;
    /// <summary>
    /// Accumulator that spaces out calls to updateTrajectory; see ShowTrajectoryPredictor.
    /// </summary>
    private float updateTrajectoryTime;
    private scController m_controller;
    private scTrajectoryPredictor trajectorPredictor;
    /// <summary>
    /// Touch start position. It is used both for the safe-area test and as the start point of the
    /// boost swipe distance.
    /// </summary>
    private Vector2 m_initalTouchPos;
    private scTouchHold m_touchHold;
    /// <summary>
    /// Seconds held while attached, counted up to m_screenHoldTimeToCancel before the touch-hold
    /// marker is shown.
    /// </summary>
    private float m_screenTouchedTime;
    /// <summary>
    /// True while the touch-hold marker is on screen; release hides it and clears this.
    /// </summary>
    private bool m_isHolding;

    public GameObject m_superPredictorButton;
    public scRewindTutorialController m_rewindTutorialController;
    private scRewindManager m_rewindManager;

    private scInputHandler m_inputHandler;
    /// <summary>
    /// When set, a release in this frame's Update cannot trigger a boost. Pausing, unpausing,
    /// restarting and the rocket's detach callback set it, and the end of Update clears it, so it
    /// lasts for at most one Update.
    /// </summary>
    private bool m_blockTouchThisFrame;

    private scAnalyticsLogger m_analyticsLogger;
    private scUIAudio m_uiAudio;
    public AudioClip m_powerupSelectedSFX;
    public AudioClip m_predictorSFX;
    public AudioClip m_boostSFX;
    public AudioClip m_predictorEndSFX;

    /// <summary>
    /// Seconds the current touch has lasted, counted whether or not the rocket is attached. Zero
    /// marks the first touched frame, when the swipe start point is taken.
    /// </summary>
    private float m_heldTime;
    private Vector3 m_touchInitalPos;
    private Vector3 m_lastTouchPos;

    float timeToActive = 0.5f;
    /// <summary>
    /// True while a touch is in progress; the release branch runs only on the first untouched frame
    /// after a touch, then clears it.
    /// </summary>
    bool firstFrameRelease = true;
    /// <summary>
    /// True until the first touched frame of a hold while attached records m_initalTouchPos; reset
    /// on release.
    /// </summary>
    bool firstFramePushed = true;
    /// <summary>
    /// Minimum seconds between updateTrajectory calls.
    /// </summary>
    float updateTrajectoryTimer = 0.01f;
    float m_screenHoldTimeToCancel = 0.4f;
    /// <summary>
    /// Tracks whether the last held frame was inside the safe area, so LeftHex and ReEnterHex fire
    /// only on the frame the state flips.
    /// </summary>
    private bool m_insideSafeRelease = true;

    /// <summary>
    /// Event name for level-stat analytics. Start sets it only for gameplay levels that have a zone
    /// mapping; otherwise level events use the initial value.
    /// </summary>
    private string m_analyticsLevelName = string.Empty;

    private Animator m_fadeAnimator;
    private scScreenFlash m_screenFlash;
    private scCameraController m_cameraController;

    public delegate void FadeEndDelegate();
    public delegate void MenuButtonPressed();
    private MenuButtonPressed pauseGamePressed;
    private MenuButtonPressed tracerButtonPressed;
    private MenuButtonPressed boostUsedDelegate;

    // Use this for initialization
    void Start () {
        // Scene lookups happen once here. theRocket must be found before RegisterDetachDelegate,
        // and m_cameraController before its fade animator is read.
        m_boostTutorialController = FindObjectOfType<scBoostTutorialController>();
        m_analyticsLogger = FindObjectOfType<scAnalyticsLogger>();
        theInput = Camera.main.GetComponent<scInputHandler>();
        theRocket = FindObjectOfType<scRocket>();
        theRocket.RegisterDetachDelegate(RocketLaunchedCallback);
        m_uiAudio = FindObjectOfType<scUIAudio>();
        m_cameraController = FindObjectOfType<scCameraController>();
        m_fadeAnimator = m_cameraController.m_cameraTransitionAnimator;

        // The predictor and touch-hold objects are created from Resources prefabs rather than
        // found, so each scene gets its own instance owned by this component.
        GameObject predictor = (GameObject)Instantiate(Resources.Load("TrajectoryPredictor"));
        trajectorPredictor = predictor.GetComponent<scTrajectoryPredictor>();

        m_controller = FindObjectOfType<scController>();

        GameObject touchHoldObj = (GameObject)Instantiate(Resources.Load("TouchHold"));
        m_touchHold = touchHoldObj.GetComponent<scTouchHold>();

        m_rewindManager = FindObjectOfType<scRewindManager>();

        m_inputHandler = FindObjectOfType<scInputHandler>();
        if (m_inputHandler == null)
        {
            Debug.LogError("Error: Missing reference to scInputHandler in scCancelLaunch start");
        }

        // Refreshes the powerup counts shown in the action menu from saved data before the first
        // frame.
        m_actionMenu.UpdatePowerupCount();

        int currentLevel = m_controller.getLevel();
        // All three checks must pass before indexing m_levelToZoneMapping, so the dictionary
        // lookup cannot miss.
        if(scController.CurrentLevelIsGamePlayLevel() && scController.m_levelToZoneMapping.Count > 0 && scController.m_levelToZoneMapping.ContainsKey(scController.GameDataInstance.LastLevelPlayed))
        { 
            m_analyticsLevelName = scEndOfRoundScreen.GetAnalyticsEventNameCurrentLevel(currentLevel, scController.m_levelToZoneMapping[scController.GameDataInstance.LastLevelPlayed]);
        }
    }

    void Update() {
        // Hold handling applies only while the rocket is still attached; after launch, touches
        // only feed the boost swipe logic further down.
        if (theInput.getScreenIsTouched() && theRocket.getIsAttached())
        {
            if (firstFramePushed)
            {
                m_initalTouchPos = theInput.getTouchPos();
                firstFramePushed = false;
            }

            firstFrameRelease = true;

            // For the first 0.4 s the hold timer just counts up; the first frame after that shows
            // the marker at the touch start, and m_isHolding keeps it from being shown again.
            if (m_screenTouchedTime < m_screenHoldTimeToCancel)
            {
                m_screenTouchedTime += scController.DeltaTime;
            }
            else if(!m_isHolding)
            {
                m_isHolding = true;
                m_touchHold.Show(m_initalTouchPos);
            }

            if (m_isHolding)
            {
                // LeftHex is called only when moving from inside to outside, and ReEnterHex only
                // on the way back; UpdateHold follows the finger only while inside.
                if (OutsideOfSafeReleaseZone())
                {
                    if (m_insideSafeRelease)
                    {
                        m_touchHold.LeftHex();
                    }
                    m_insideSafeRelease = false;
                    
                } else
                {
                    m_touchHold.UpdateHold(theInput.getTouchPos());
                    if (!m_insideSafeRelease)
                    {
                        m_touchHold.ReEnterHex();
                    }
                    m_insideSafeRelease = true;
                }
            }

            m_touchHold.UpdateAll(theInput.getTouchPos());

            // touchTime is compared before being advanced, so with 0.016 s frames the preview
            // first draws on the frame after about 32 frames of holding.
            if (touchTime < timeToActive)
            {
                touchTime += 1.0f * scController.DeltaTime;
            }
            else
            {
                ShowTrajectoryPredictor();
            }
        }

        // An active super predictor keeps the preview drawn whenever the rocket is attached,
        // without any touch, until the level is completed.
        if (theRocket.getIsAttached() && m_controller.SuperTrajectoryPredictorActivated && !m_controller.getLevelCompleted())
        {
            ShowTrajectoryPredictor();
        }
        if (m_controller.SuperTrajectoryPredictorActivated)
        {
            // The super predictor runs out on wall-clock time: 2.5 minutes after
            // TimePredictorUsed, read from saved game data, it is switched off, the path is
            // cleared and the end sound plays.
            if (scController.GameDataInstance.TimePredictorUsed.AddMinutes(2.5) < DateTime.Now)
            {
                m_controller.SuperTrajectoryPredictorActivated = false;
                trajectorPredictor.clearTracjector();
                m_uiAudio.m_audioSource.clip = m_predictorEndSFX;
                m_uiAudio.m_audioSource.Play();
            }
        }

        // firstFrameRelease is true on every touched frame and on the release frame, so
        // cancelLaunch is called on each of those frames while the stored touch position tests
        // outside the safe area.
        if (firstFrameRelease && OutsideOfSafeReleaseZone())
        {
            theRocket.cancelLaunch();
        }

        if (theInput.getScreenIsTouched())
        {
            // A zero m_heldTime means this is the first touched frame, so the swipe start point is
            // taken here even when the rocket is detached.
            if (m_heldTime == 0.0f)
            {
                m_initalTouchPos = theInput.getTouchPos();
            }

            m_heldTime += Time.deltaTime;
            m_lastTouchPos = theInput.getTouchPos();

            firstFrameRelease = true;
        }
        bool boostActivated = false;
        if (!theInput.getScreenIsTouched() && firstFrameRelease)
        {
            // A boost needs a hold longer than 0.05 s and a move of more than 1.0 unit. For
            // example, 0.2 s from (0,0) to (3,4) gives distance 5 and qualifies; a quick tap of
            // 0.03 s does not.
            if(m_heldTime > 0.05f && Vector2.Distance(m_initalTouchPos, m_lastTouchPos) > 1.0f)
            {
                boostActivated = true;
            }
            
            // Release resets every timer and flag used by the hold and preview logic, so the next
            // touch starts from scratch.
            m_heldTime = 0.0f;
            trajectorPredictor.clearTracjector();
            firstFramePushed = true;

            // The marker hides with a different call depending on whether the stored position
            // tests inside or outside the safe area at release.
            if (m_isHolding)
            {
                if(OutsideOfSafeReleaseZone()) {
                    m_touchHold.HideOutside();
                }else
                {
                    m_touchHold.HideInside();
                }
                m_isHolding = false;
            }
            touchTime = 0.0f;
            m_screenTouchedTime = 0.0f;
            m_insideSafeRelease = true;
            firstFrameRelease = false;
        }
        if(boostActivated)
        {
            // The swipe only boosts a launched, live rocket while the game is unpaused and no menu
            // action or launch blocked touches this frame.
            if (!m_blockTouchThisFrame && !theRocket.getIsAttached() && !theRocket.isDead() && !scController.Paused)
            {
                // A boost is allowed if the player has boosts left, has unlimited boosts, or the
                // boost tutorial is running.
                if (scController.GameDataInstance.TotalBoosts > 0 || scController.GameDataInstance.UnlimitedBoosts ||
                    (m_boostTutorialController != null && m_boostTutorialController.TutorialInProgress) )
                {
                    if(!theRocket.BoostActive)
                    { 
                        // In the scene named BonusGame0 a qualifying swipe does nothing: no
                        // charge, no analytics and no boost.
                        if (SceneManager.GetActiveScene().name != "BonusGame0")
                        {
                            // The first-use event is logged once per profile, guarded by a saved
                            // profile flag that is set and saved right after.
                            if (!scController.GameDataInstance.GetProfileBool(scAnalyticsLogger.EventLable.FirstTimeBoostUsed.ToString()))
                            {
                                m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.PowerupStats, scAnalyticsLogger.EventAction.General, scAnalyticsLogger.EventLable.FirstTimeBoostUsed, 0);
                                scController.GameDataInstance.SetProfileBoolAndSave(scAnalyticsLogger.EventLable.FirstTimeBoostUsed.ToString(), true);
                            }
                            m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.PowerupStats, scAnalyticsLogger.EventAction.General, scAnalyticsLogger.EventLable.BoostUsed, 0);
                            m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, m_analyticsLevelName, scAnalyticsLogger.EventLable.BoostUsed, 0);
                            if (!scController.GameDataInstance.UnlimitedBoosts)
                            {
                                // A boost is charged only when boosts are limited and the boost
                                // tutorial is not running.
                                if (m_boostTutorialController == null || !m_boostTutorialController.TutorialInProgress)
                                {
                                    scController.GameDataInstance.TotalBoosts--;
                                }
                            }
                            m_actionMenu.UpdatePowerupCount();
                            theRocket.Boost();
                            m_uiAudio.m_audioSource.clip = m_boostSFX;
                            m_uiAudio.m_audioSource.Play();
                            if (boostUsedDelegate != null)
                            {
                                boostUsedDelegate();
                            }
                        }
                    }
                }
            }
        }
        // Cleared last, so a block set before this Update only suppresses this frame's boost.
        m_blockTouchThisFrame = false;
    }

    /// <summary>
    /// Recomputes the path every call but refreshes it only when the accumulator reaches 0.01 s. At
    /// 0.016 s per frame it goes 0, 0.016, then refreshes with 0.016 % 0.01 = 0.006, then 0.022,
    /// refreshes to 0.002, so the refresh runs about every other frame.
    /// </summary>
    private void ShowTrajectoryPredictor()
    {
        trajectorPredictor.predictTrajectory(theRocket);
        if (updateTrajectoryTime < updateTrajectoryTimer)
        {
            updateTrajectoryTime += 1.0f * scController.DeltaTime;
        }
        else
        {
            updateTrajectoryTime %= updateTrajectoryTimer;
            trajectorPredictor.updateTrajectory();
        }
    }

    /// <summary>
    /// Asks the touch-hold object whether the stored touch start position lies inside its safe area
    /// and negates the answer.
    /// </summary>
    private bool OutsideOfSafeReleaseZone()
    {
        return !(m_touchHold.TouchInsideSafeArea(m_initalTouchPos));
    }

    /// <summary>
    /// Null-guarded because Start takes m_uiAudio from FindObjectOfType.
    /// </summary>
    private void PlayButtonClicked()
    {
        if(m_uiAudio != null)
        {
            m_uiAudio.PlayButtonClicked();
        }
    }

    /// <summary>
    /// Retry path: marks a death first, then restarts after a fade unless a popup is due, lives are
    /// out or the rewind tutorial should show, in which case the action menu opens instead with the
    /// Died reason.
    /// </summary>
    public void restartLevel()
    {
        if (!m_controller.getLevelCompleted())
        {
            m_controller.death(false);
            if (!m_rewindTutorialController.ShouldShowRewindTutorial())
            {
                if (scController.GameDataInstance.TotalLives > 0 || scController.BypassLifeSystem)
                {
                    bool showLifePackPopup = scActionMenu.ShouldShowFreePowerupWindow() && scActionMenu.ValidToShowFreePowerupWindow();
                    bool showSkipPopup = scActionMenu.ShouldShowSkipLevelPopup();
                    if (!showLifePackPopup && !showSkipPopup)
                    {
                        restartLogic(true, false);
                    }
                    else
                    {
                        // The skip-level popup takes priority over the free-powerup popup when
                        // both qualify; either flag makes PauseGameLogic choose the Died reason.
                        if (showSkipPopup)
                        {
                            m_actionMenu.RetryDecidedToShowSkipLevelPopup = true;
                        } 
                        else if(showLifePackPopup)
                        {
                            m_actionMenu.RetryDecidedToShowPopup = true;
                        }

                        PauseGameLogic(true);
                    }
                    
                }
                else
                {
                    PauseGameLogic(true);
                    m_actionMenu.ShowOutOfLivesPopup();
                }
            }
            else
            {
                PauseGameLogic(true);
            }
        }
    }

    public void restartClicked()
    {
        restartLogic();
    }

    /// <summary>
    /// Does nothing while the rewind tutorial runs. With no lives and no bypass it shows the
    /// out-of-lives popup instead. Called from restartClicked with defaults it plays a sound and
    /// reloads at once; restartLevel passes instant false so the reload waits for a fade.
    /// </summary>
    private void restartLogic(bool playSound = true, bool instant = true)
    {
        if (!m_rewindTutorialController.RewindTutorialInProgress)
        {
            if (scController.GameDataInstance.TotalLives > 0 || scController.BypassLifeSystem)
            {
                if(playSound)
                    PlayButtonClicked();

                if(instant)
                {
                    doRestartLogic();
                }
                else
                {
                    StartCoroutine(RestartAfterFade());
                }
            }
            else
            {
                m_actionMenu.ShowOutOfLivesPopup();
            }
        }
    }

    /// <summary>
    /// Starts the fade-out and reloads the scene after a fixed 1 s.
    /// </summary>
    private IEnumerator RestartAfterFade()
    {
        m_fadeAnimator.enabled = true;
        m_fadeAnimator.CrossFade("FadeOut", 0);
        yield return new WaitForSeconds(1.0f);
        doRestartLogic();
    }

    /// <summary>
    /// Blocks touches and disables rocket controls before reloading the active scene, so input in
    /// the remaining frame cannot act on the old rocket.
    /// </summary>
    private void doRestartLogic()
    {
        m_blockTouchThisFrame = true;
        theRocket.DisableControlsWhilePaused = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void pauseGame()
    {
        if (!m_controller.getLevelCompleted())
        {
            PauseGameLogic();
        }
    }

    /// <summary>
    /// Needs pauseMenu assigned, and is a no-op without it. fromRetry or either retry popup flag
    /// opens the menu as Died, otherwise as Paused. The super predictor button shows only if
    /// predictors remain and none is active.
    /// </summary>
    private void PauseGameLogic(bool fromRetry = false)
    {
        if (pauseMenu != null)
        {
            PlayButtonClicked();
            m_blockTouchThisFrame = true;
            m_superPredictorButton.SetActive(scController.GameDataInstance.TotalTrajectoryPredictors > 0 && !m_controller.SuperTrajectoryPredictorActivated);
            scController.Paused = true;
            theRocket.DisableControlsWhilePaused = true;

            if (!m_actionMenu.RetryDecidedToShowPopup && !fromRetry && !m_actionMenu.RetryDecidedToShowSkipLevelPopup)
            {
                m_actionMenu.SetActionMenuReason(scActionMenu.ActionMenuReason.Paused);
            }
            else
            {
                m_actionMenu.SetActionMenuReason(scActionMenu.ActionMenuReason.Died);
            }

            m_actionMenuAnimator.enabled = true;
            m_actionMenuAnimator.CrossFade("ActionMenu_In", 0);
            pauseMenu.SetActive(true);

            if(pauseGamePressed != null)
            {
                pauseGamePressed();
            }
        }
    }

    /// <summary>
    /// Ignored while the rewind tutorial runs, so the player cannot leave the menu mid-tutorial.
    /// </summary>
    public void resumeGame()
    {
        if (!m_rewindTutorialController.RewindTutorialInProgress)
        {
            if (pauseMenu != null)
            {
                CloseActionMenu();
                PlayButtonClicked();
                unPauseGame();
            }
        }
    }

    /// <summary>
    /// Static so it can be called without an instance; sets the menu state the level-select scene
    /// skips to, then loads it.
    /// </summary>
    public static void ReturnToMainMenuLogic()
    {
        scGlobalMenuController.m_skipToStateOnLoad = scGlobalMenuController.MenuState.Menu;
        SceneManager.LoadScene("LevelSelect");
    }

    /// <summary>
    /// Records a death before fading out, then unpauses and returns to the main menu when the fade
    /// ends.
    /// </summary>
    public void quitPressed()
    {
        m_controller.death(false);
        PlayButtonClicked();
        StartCoroutine(GoToLevelAfterFade(QuitPressedLogic));
    }

    private void QuitPressedLogic()
    {
        unPauseGame();
        ReturnToMainMenuLogic();
    }

    public void levelSelectedPressed()
    {
        PlayButtonClicked();
        StartCoroutine(GoToLevelAfterFade(LevelSelectedPressedLogic));
    }

    /// <summary>
    /// Flags the controller to open level select on load before loading the LevelSelect scene.
    /// </summary>
    private void LevelSelectedPressedLogic()
    {
        unPauseGame();
        m_controller.SetGoToLevelSelectOnLoad(true);
        SceneManager.LoadScene("LevelSelect");
    }

    /// <summary>
    /// Clears the pause flag and refreshes counts; touches stay blocked for one Update so the tap
    /// that closed the menu is not read as a boost.
    /// </summary>
    private void unPauseGame()
    {
        //delcares that this new frame has been loaded in so ignore any touchs stright away
        m_blockTouchThisFrame = true;

        m_actionMenu.UpdatePowerupCount();
        scController.Paused = false;
    }

    public void SuperTrajectoryButtonClicked()
    {
        if (!m_rewindTutorialController.RewindTutorialInProgress && !m_controller.SuperTrajectoryPredictorActivated)
        {
            // The condition reduces to predictors left or unlimited predictors; with neither, the
            // purchase panel opens.
            if ((scController.GameDataInstance.TotalTrajectoryPredictors > 0 && !scController.GameDataInstance.UnlimitedPredictors) || scController.GameDataInstance.UnlimitedPredictors)
            {
                if (!scController.GameDataInstance.GetProfileBool(scAnalyticsLogger.EventLable.FirstTimePredictorUsed.ToString()))
                {
                    m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.PowerupStats, scAnalyticsLogger.EventAction.General, scAnalyticsLogger.EventLable.FirstTimePredictorUsed, 0);
                    scController.GameDataInstance.SetProfileBoolAndSave(scAnalyticsLogger.EventLable.FirstTimePredictorUsed.ToString(), true);
                }
                m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.PowerupStats, scAnalyticsLogger.EventAction.General, scAnalyticsLogger.EventLable.PredictorUsed, 0);
                m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, m_analyticsLevelName, scAnalyticsLogger.EventLable.PredictorUsed, 0);

                CloseActionMenu();
                unPauseGame();

                // Activation time is saved as DateTime.Now, which starts the 2.5-minute expiry
                // checked in Update.
                m_controller.SuperTrajectoryPredictorActivated = true;
                if (!scController.GameDataInstance.UnlimitedPredictors)
                {
                    scController.GameDataInstance.TotalTrajectoryPredictors--;
                }
                scController.GameDataInstance.TimePredictorUsed = DateTime.Now;
                m_superPredictorButton.SetActive(false);

                m_actionMenu.UpdatePowerupCount();
                m_uiAudio.m_audioSource.clip = m_predictorSFX;
                m_uiAudio.m_audioSource.Play();
                if (tracerButtonPressed != null)
                {
                    tracerButtonPressed();
                }
                // If the menu was opened by a death, the level restarts 1.5 s later without the
                // click sound so the predictor can be used on the fresh attempt.
                if (m_controller.getIsDead())
                {
                    StartCoroutine(RestartLevelAfterDelay());
                }
            }
            else
            {
                m_actionMenu.ShowIAPPanel(PowerupType.SuperTrajectoryPredictor);
            }
        }
        else if (scController.GameDataInstance.TotalTrajectoryPredictors == 0)
        {
            m_actionMenu.ShowIAPPanel(PowerupType.SuperTrajectoryPredictor, true);
        }
    }

    private IEnumerator RestartLevelAfterDelay()
    {
        yield return new WaitForSeconds(1.5f);
        restartLogic(false);
    }

    public void RewindButtonClicked()
    {
        // Rewind needs a manager with recorded data that allows use. The charge is skipped for
        // unlimited rewinds or during the rewind tutorial.
        if (m_rewindManager != null && m_rewindManager.HasRecordedData && m_rewindManager.CanUseRewind())
        {
            if (scController.GameDataInstance.TotalRewinds > 0 || scController.GameDataInstance.UnlimitedRewinds || m_rewindTutorialController.RewindTutorialInProgress)
            {
                if (!scController.GameDataInstance.GetProfileBool(scAnalyticsLogger.EventLable.FirstTimeRewindUsed.ToString()))
                {
                    m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.PowerupStats, scAnalyticsLogger.EventAction.General, scAnalyticsLogger.EventLable.FirstTimeRewindUsed, 0);
                    scController.GameDataInstance.SetProfileBoolAndSave(scAnalyticsLogger.EventLable.FirstTimeRewindUsed.ToString(), true);
                }
                m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.PowerupStats, scAnalyticsLogger.EventAction.General, scAnalyticsLogger.EventLable.RewindUsed, 0);
                m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, m_analyticsLevelName, scAnalyticsLogger.EventLable.RewindUsed, 0);
                if (!scController.GameDataInstance.UnlimitedRewinds && !m_rewindTutorialController.RewindTutorialInProgress)
                {
                    scController.GameDataInstance.TotalRewinds--;
                }
            
                CloseActionMenu();
                // The coroutine is run on the rocket, not on this component.
                theRocket.StartCoroutine(StartRewindAfterDelay(gameObject));
                m_uiAudio.m_audioSource.clip = m_powerupSelectedSFX;
                m_uiAudio.m_audioSource.Play();            

                if (m_rewindTutorialController.RewindTutorialInProgress)
                {
                    m_rewindTutorialController.EndRewindTutorial();
                }            
            }
            else
            {
                m_actionMenu.ShowIAPPanel(PowerupType.Rewind);
            }
        }
        else if (scController.GameDataInstance.TotalRewinds == 0 && !scController.GameDataInstance.UnlimitedRewinds && !m_rewindTutorialController.RewindTutorialInProgress)
        {
            m_actionMenu.ShowIAPPanel(PowerupType.Rewind, true);
        }
    }

    private void CloseActionMenu()
    {
        m_actionMenuAnimator.enabled = true;
        m_actionMenuAnimator.Play("ActionMenu_Out");
        m_actionMenu.CloseActionMenuLogic();
    }

    /// <summary>
    /// Opens the purchase panel only when the saved boost count is exactly zero; otherwise shows
    /// boost information.
    /// </summary>
    public void BoostButtonClicked()
    {
        if (scController.GameDataInstance.TotalBoosts == 0)
        {            
            m_actionMenu.ShowIAPPanel(PowerupType.Boost);
        }
        else
        {
            m_actionMenu.ShowBoostInformation();
        }
    }

    /// <summary>
    /// Polls once per frame until the action menu animator has been disabled, then unpauses, resets
    /// the controller and rocket, and starts the rewind.
    /// </summary>
    IEnumerator StartRewindAfterDelay(GameObject obj)
    { 
        while(m_actionMenuAnimator.enabled)
        {
            yield return new WaitForEndOfFrame();
        }

        unPauseGame();
        m_controller.rewindReset();
        theRocket.cancelLaunch();
        m_rewindManager.OnRewind();
    }
    
    /// <summary>
    /// Opens the action menu with the Died reason without the sound, touch block or predictor
    /// button update that PauseGameLogic does.
    /// </summary>
    public void OpenActionMenuBecauseOfDeath()
    {
        if (pauseMenu != null)
        {
            m_actionMenuAnimator.enabled = true;
            m_actionMenuAnimator.Play("ActionMenu_In");
            scController.Paused = true;
            theRocket.DisableControlsWhilePaused = true;
            m_actionMenu.SetActionMenuReason(scActionMenu.ActionMenuReason.Died);
            pauseMenu.SetActive(true);
        }
    }

    //Delegate For scRocket after it calls cancelLaunch()
    //this is to block the menus button's touch from also working as a boost.
    private void RocketLaunchedCallback()
    {
        m_blockTouchThisFrame = true;
    }

    /// <summary>
    /// Fades the music out when asked, plays the fade-out, waits 0.99 s, forces the screen flash
    /// on, then runs the callback, which does the scene load.
    /// </summary>
    public IEnumerator GoToLevelAfterFade(FadeEndDelegate fadeEndCB, bool fadeMusic = true)
    {
        if(fadeMusic)
        {
            m_controller.FadeBGMusicOut();
        }
        m_fadeAnimator.gameObject.SetActive(true);
        m_fadeAnimator.enabled = true;
        m_fadeAnimator.Play("FadeOut");
        yield return new WaitForSeconds(0.99f);
        m_cameraController.m_screenFlash.FlashOnAlways();
        fadeEndCB();
    }

    /// <summary>
    /// The events are multicast delegates: each register call adds one more subscriber, and each
    /// unregister removes one matching subscriber.
    /// </summary>
    public void RegisterPauseGamePressed(MenuButtonPressed cb)
    {
        pauseGamePressed += cb;
    }

    public void UnregisterPauseGamePressed(MenuButtonPressed cb)
    {
        pauseGamePressed -= cb;
    }

    public void RegisterTracerPressed(MenuButtonPressed cb)
    {
        tracerButtonPressed += cb;
    }

    public void UnregisterTracerPressed(MenuButtonPressed cb)
    {
        tracerButtonPressed -= cb;
    }
    public void RegisterBoostUsed(MenuButtonPressed cb)
    {
        boostUsedDelegate += cb;
    }

    public void UnregisterBoostUsed(MenuButtonPressed cb)
    {
        boostUsedDelegate -= cb;
    }
}
