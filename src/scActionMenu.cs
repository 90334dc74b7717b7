/*
 * Drives the in-game pause and death menu. SetActionMenuReason is the entry point: it may start
 * the rewind tutorial, then SetupActionMenu lays out the buttons, the level title, the challenge
 * panel and the power-up counts, and may open the skip-level or free power-up popup. The power-up
 * IAP panel, the boost info panel and the challenge panel share the screen. Opening one plays the
 * challenge panel's out animation, and closing one can bring it back. Rewarded video ads, through
 * scFyberImplementation, unlock the next level or grant one power-up. A per-type cooldown is shown
 * on a countdown that Update refreshes every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;
using Fyber;

public class scActionMenu : MonoBehaviour 
{
	/// <summary>
	/// Used as minutes when the free power-up button's cooldown is computed in
	/// RefreshFreePowerupButton.
	/// </summary>
	const float TIME_BETWEEN_FREE_POWER_ADS = 10f;
	
	public Text m_levelTitleText;

	public GameObject m_retryButton;
	public Text m_retyText;
	public GameObject m_continueButton;
	public Text m_continueText;


	public Sprite m_challengeCompletedIcon;
	public Sprite m_challengeUnlockedIcon;
	public Sprite m_challengeLockedIcon;
	public GameObject m_challengePanel;
	public Image m_challengeIcon;
	public Text m_challengeText;
	
	public Text m_boostCountText;
	public Text m_rewindCountText;
	public Text m_tracerCountText;
	public Text m_boostCountEmptyText;
	public Text m_rewindCountEmptyText;
	public Text m_tracerCountEmptyText;
	public Text m_powerupCount;
	public scSpecialOfferPopupController m_freePowerupWindow;
	public scRewindTutorialController m_rewindTutorialController;

	public Animator m_skipLevelPopupAnimator;
	public Text m_skipLevelSkipText;
	public scAwardPrizesPopup m_awardPrizesPopup;
	/// <summary>
	/// Filled lazily by GetCurrentLevelData, and cleared in GoToLevelLogic when the level changes.
	/// </summary>
	scJSONLevelData m_currentLevelData;
	
	public Animator m_UIAnimator;
	
	public Animator m_challengeAnimator;
	/// <summary>
	/// True only when the menu opened for a pause, the level has a challenge and no rewind tutorial
	/// is running. The panels check it before they animate the challenge panel in or out.
	/// </summary>
	bool m_challengeEnabled;
	
	public Animator m_powerupIAPAnimator;
	public Animator m_boostInformationAnimator;
	public enum ActionMenuReason
	{
		Paused,
		Died,
	}
	
	public scPurchaser m_purchaser;
	public scStoreProduct m_product0;
	public UI_AutoTextFormatter m_product0AutoText;
	public scStoreProduct m_product1;
	public UI_AutoTextFormatter m_product1AutoText;
	public string m_boostProduct0ID;
	public string m_boostProduct1ID;
	public string m_rewindProduct0ID;
	public string m_rewindProduct1ID;
	public string m_tracerProduct0ID;
	public string m_tracerProduct1ID;
	
	public Button m_freePowerupButton;
	public Text m_freePowerupText;
	public Text m_freePowerupTimerText;

	public GameObject m_outOfLivesPrefab;
	scOutOfLifePopup m_outOfLifePopup;
	
	ActionMenuReason m_actionMenuReason;
	scController m_controller;
	
	/// <summary>
	/// Set from outside through RetryDecidedToShowSkipLevelPopup to force the skip-level popup on
	/// the next death menu. It is cleared once the popup is shown.
	/// </summary>
	bool m_retryDecidedToShowSkipLevelPopup = false;
	/// <summary>
	/// Set from outside to force the free power-up window on the next death menu. It is cleared
	/// only when the window is actually shown.
	/// </summary>
	bool m_retryDecidedToShowPopup = false;
	
	/// <summary>
	/// Blocks repeated skip-level ad requests until the popup is shown again.
	/// </summary>
	bool m_skipLevelClicked = false;
	scJSONLevelData m_targetSkipLevel;
	
	/// <summary>
	/// Minimum gap, in minutes, since TIME_LAST_FREE_POWERUP_SHOWED before the random free power-up
	/// window can roll.
	/// </summary>
	static double m_minsBetweenFreePowerups = 5;
	/// <summary>
	/// Exclusive upper bound for the random roll. Range(0,3) yields 0, 1 or 2, and only 1 shows the
	/// window, so the chance is one in three.
	/// </summary>
	static int m_perc = 3;
	
	/// <summary>
	/// Remembers which power-up the IAP panel was opened for. Closing the panel, the free ad's
	/// placement name, its cooldown key and which counter AdFinished increments all depend on it.
	/// </summary>
	PowerupType m_iapPanelPowerupType;
	
	bool m_iapPanelShowing = false;
	/// <summary>
	/// End of the current free power-up cooldown. RefreshFreePowerupButton writes it and
	/// UpdateFreePowerupButton counts down to it.
	/// </summary>
	DateTime m_targetTime;

	bool m_boostInformationShowing;

	
	
	/// <summary>
	/// The tutorial check runs before SetupActionMenu, whose challenge and popup decisions all read
	/// RewindTutorialInProgress. The rewind tutorial is only considered when the player died, not
	/// when they paused.
	/// </summary>
	public void SetActionMenuReason(ActionMenuReason reason)
	{
		if(!scController.GameDataInstance.GetProfileBool(scGameData.SEEN_ACTION_MENU_NORMAL))
		{
			scController.GameDataInstance.SetProfileBoolAndSave(scGameData.SEEN_ACTION_MENU_NORMAL,true);
		}

		if(reason != ActionMenuReason.Paused)
		{
			if(!scController.GameDataInstance.GetProfileBool(scGameData.REWIND_TUTORIAL_COMPLETED))
			{
				if(m_rewindTutorialController.ShouldShowRewindTutorial())
				{
					m_rewindTutorialController.StartRewindTutorial();
				}
			}
		}
		
		m_actionMenuReason = reason;
		SetupActionMenu();
	}
	
	void Awake()
	{
		// Cached for getLevel in SetupActionMenu.
		m_controller = FindObjectOfType<scController>();
		// Registered here and removed in OnDestroy, so power-up counts refresh after any purchase
		// while this menu exists.
		scPurchaser.RegisterCustomisationPurchasedCallBack(PurchaseCompletedCallback);
		
		// When the life system is bypassed, no out-of-lives popup is created and m_outOfLifePopup
		// stays null.
		if(!scController.BypassLifeSystem)
		{
			GameObject outOfLifes = GameObject.Instantiate(m_outOfLivesPrefab);
			outOfLifes.transform.parent = this.transform.parent;
			m_outOfLifePopup = outOfLifes.GetComponentInChildren<scOutOfLifePopup>(true);
		}
	}
	
	void OnDestroy()
	{
		// Releases the block taken in SetupActionMenu, but only while the object is still active
		// in the hierarchy.
		if(this.gameObject.activeInHierarchy)
		{
			scAutomaticQualityDetection.unBlockQualityDetection();
		}

		scPurchaser.UnRegisterCustomisationPurchasedCallBack(PurchaseCompletedCallback);
	}
	
	void Update()
	{
		UpdateFreePowerupButton();
	}
	
	/// <summary>
	/// Quality detection is blocked while the menu is open, and CloseActionMenuLogic unblocks it.
	/// </summary>
	void SetupActionMenu()
	{
		scAutomaticQualityDetection.BlockQualityDetection();
		
		string levelName = scController.GameDataInstance.LastLevelPlayed;
		scJSONLevelData levelData = scController.GetLevelDataForCurrentLevel();
		bool hasChallenge = false;
		if(levelData != null)
		{
			hasChallenge = !string.IsNullOrEmpty(levelData.Challenge);
		}

		UpdatePowerupText();
		// getLevel is zero-based, so the title shows one more. Zone 2 with level index 3 gives
		// "2-4" after the localized "Level" label. If the level has no zone mapping, TryGetValue
		// leaves zoneNumber at 0.
		int levelId = m_controller.getLevel() + 1;
		int zoneNumber;
		scController.m_levelToZoneMapping.TryGetValue(scController.GameDataInstance.LastLevelPlayed, out zoneNumber);
		m_levelTitleText.text = LocalisationSystem.Instance.GetText("LABEL_LEVEL") + " " + zoneNumber + "-" + levelId;
		
		m_powerupIAPAnimator.gameObject.SetActive(false);
		m_boostInformationAnimator.gameObject.SetActive(false);
		
		m_UIAnimator.enabled = true;
		m_UIAnimator.CrossFade("UI_Out",0);
		
		// Continue is offered only on a pause and Retry only on death, so exactly one of the pair
		// is visible.
		m_continueButton.SetActive(m_actionMenuReason == ActionMenuReason.Paused);
		m_continueText.gameObject.SetActive(m_actionMenuReason == ActionMenuReason.Paused);
		
		m_retryButton.SetActive(m_actionMenuReason == ActionMenuReason.Died);
		m_retyText.gameObject.SetActive(m_actionMenuReason == ActionMenuReason.Died);
		
		m_challengeEnabled = (hasChallenge && m_actionMenuReason == ActionMenuReason.Paused && m_rewindTutorialController.RewindTutorialInProgress == false);
		m_challengePanel.SetActive(m_challengeEnabled);
		if(m_challengeEnabled)
		{
			ShowChallengePanel();
		}
		
		// The challenge text and icon are filled even when the panel itself stays hidden, for
		// example after a death.
		if(hasChallenge && !m_rewindTutorialController.RewindTutorialInProgress)
		{
			// The description is revealed once the challenge is marked revealed or all three stars
			// are collected. Otherwise the generic instructions and the locked icon are shown.
			if( (scController.GameDataInstance.GetChallengeRevealed(levelName) || scController.GameDataInstance.GetStarsCollectedInLevel(levelName) == 3) )
			{
				if(levelData != null)
				{
					m_challengeText.text = LocalisationSystem.Instance.GetText(scChallengeSystem.GetDescriptionIDForChallenge(levelData.Challenge));
					if(scController.GameDataInstance.GetChallengeCompleted(levelName))
					{
						m_challengeIcon.sprite = m_challengeCompletedIcon;
					}
					else
					{
						m_challengeIcon.sprite = m_challengeUnlockedIcon;
					}
				}
			}
			else
			{
				m_challengeText.text = LocalisationSystem.Instance.GetText("TEXT_CHALLENGEINSTRUCTIONS");
				m_challengeIcon.sprite = m_challengeLockedIcon;
			}
		}
		
		// The skip-level check runs first. CheckShouldShowFreePowerupWindow then declines to show
		// its window when a skip-level popup is due.
		CheckShouldShowSkipLevelPopup();
		CheckShouldShowFreePowerupWindow();
	}

	/// <summary>
	/// Offered only for an uncompleted level whose attempt count is a multiple of 5 (0, 5, 10…).
	/// The next level must exist and still be locked, and the player must have lives or the life
	/// system must be bypassed.
	/// </summary>
	public static bool ShouldShowSkipLevelPopup()
	{
		scJSONLevelData levelData = scController.GetLevelDataForCurrentLevel();

		if (!scController.GameDataInstance.GetLevelCompleted(levelData.Scene))
		{
			if(scController.GameDataInstance.GetNumberOfAttemptsBeforeLevelCompleted(scController.GameDataInstance.LastLevelPlayed) % 5 == 0)
			{
				scJSONLevelData nextLevel	= scController.GetLevelDataForNextLevel(true);
				if(nextLevel != null)
				{
					if(!scController.GameDataInstance.GetLevelUnlocked(nextLevel.Scene))
					{
						if (scController.GameDataInstance.TotalLives > 0 || scController.BypassLifeSystem)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	public bool RetryDecidedToShowSkipLevelPopup
	{
		get
		{
			return m_retryDecidedToShowSkipLevelPopup;
		}
		set 
		{
			m_retryDecidedToShowSkipLevelPopup = value;
		}
	}
	void CheckShouldShowSkipLevelPopup()
	{
		if(m_actionMenuReason == ActionMenuReason.Died && m_rewindTutorialController.RewindTutorialInProgress == false)
		{
			if(ShouldShowSkipLevelPopup() || m_retryDecidedToShowSkipLevelPopup)
			{
				int levelID = scController.LevelNum + 1;
				// Uses the zone of the cached current level and a one-based level number, giving a
				// label such as "3-7".
				ShowSkipLevelPopup(scController.m_levelToZoneMapping[GetCurrentLevelData().Scene] + "-" + levelID);
				m_retryDecidedToShowSkipLevelPopup = false;
				// Re-arms SkipLevelAdClicked for this new showing of the popup.
				m_skipLevelClicked = false;
			}
		}
	}
	void ShowSkipLevelPopup(string levelName)
	{
		m_skipLevelSkipText.text = levelName;
		m_skipLevelPopupAnimator.enabled = true;
		m_skipLevelPopupAnimator.CrossFade("NewPopUp_In",0);
		m_skipLevelPopupAnimator.transform.parent.gameObject.SetActive(true);
	}
	

	public bool RetryDecidedToShowPopup
	{
		get
		{
			return m_retryDecidedToShowPopup;
		}
		set 
		{
			m_retryDecidedToShowPopup = value;
		}
	}

	void CheckShouldShowFreePowerupWindow()
	{
		if(m_actionMenuReason == ActionMenuReason.Died)
		{
			// The forced flag or the random roll picks the window. It is then suppressed during
			// the rewind tutorial, when a skip-level popup is due, or when every power-up is
			// already unlimited.
			if(m_retryDecidedToShowPopup || ShouldShowFreePowerupWindow())
			{
				if(m_rewindTutorialController.RewindTutorialInProgress == false &&
				   m_retryDecidedToShowSkipLevelPopup == false &&
				   ShouldShowSkipLevelPopup() == false &&
				   ValidToShowFreePowerupWindow())
				{
					m_freePowerupWindow.PreLoadPopup(scSpecialOfferPopupController.OfferType.FreePowerups);
					m_freePowerupWindow.ShowPopUp();
					m_retryDecidedToShowPopup = false;
				}
			}
		}
	}
	/// <summary>
	/// False only when rewinds, predictors and boosts are all unlimited, since a free power-up
	/// would then add nothing.
	/// </summary>
	public static bool ValidToShowFreePowerupWindow()
	{
		return !(scController.GameDataInstance.UnlimitedRewinds && scController.GameDataInstance.UnlimitedPredictors && scController.GameDataInstance.UnlimitedBoosts);
	}
	
	public static bool ShouldShowFreePowerupWindow()
	{
		bool show = false;
		
		// The five-minute gap counts from the last time the window was shown. The per-type watch
		// time used by the IAP panel's cooldown plays no part here.
		if(DateTime.Now > scController.GameDataInstance.GetProfileDateTime(scGameData.TIME_LAST_FREE_POWERUP_SHOWED) .AddMinutes(m_minsBetweenFreePowerups))
		{
			if(scController.GameDataInstance.TotalLives > 0 || scController.BypassLifeSystem)
			{
				// The window can only roll once the player has used at least one power-up type for
				// the first time.
				if(scController.GameDataInstance.GetProfileBool(scAnalyticsLogger.EventLable.FirstTimeRewindUsed.ToString()) ||
				   scController.GameDataInstance.GetProfileBool(scAnalyticsLogger.EventLable.FirstTimeBoostUsed.ToString()) ||
				   scController.GameDataInstance.GetProfileBool(scAnalyticsLogger.EventLable.FirstTimePredictorUsed.ToString()))
				{
					int random = UnityEngine.Random.Range(0,m_perc);
					if(random == 1)
					{
						show = true;
					}
				}
				
			}
		}
		
		
		return show;
	}
	
	/// <summary>
	/// Sums only the power-ups that are not unlimited. With 2 boosts, unlimited rewinds and 1
	/// predictor, the label shows "3". "++" appears only when all three are unlimited.
	/// </summary>
	public void UpdatePowerupCount()
	{
		int powerupCount = 0;
		if(!scController.GameDataInstance.UnlimitedBoosts)
		{
			powerupCount += scController.GameDataInstance.TotalBoosts;
		}
		if(!scController.GameDataInstance.UnlimitedRewinds)
		{
			powerupCount += scController.GameDataInstance.TotalRewinds;
		}
		if(!scController.GameDataInstance.UnlimitedPredictors)
		{
			powerupCount += scController.GameDataInstance.TotalTrajectoryPredictors;
		}
		if(scController.GameDataInstance.UnlimitedPredictors && scController.GameDataInstance.UnlimitedRewinds && scController.GameDataInstance.UnlimitedBoosts)
		{
			m_powerupCount.text = "++";
		}
		else
		{
			m_powerupCount.text = string.Empty + powerupCount;
		}
		
		UpdatePowerupText();
	}
	
	/// <summary>
	/// For each power-up, both labels are hidden first, then exactly one is shown: the number when
	/// the count is positive, the empty label at 0 or below, or the count label reading "++" when
	/// that power-up is unlimited.
	/// </summary>
	void UpdatePowerupText()
	{
		m_boostCountText.gameObject.SetActive(false);
		m_boostCountEmptyText.gameObject.SetActive(false);
		
		if(!scController.GameDataInstance.UnlimitedBoosts)
		{
			int boostCount = scController.GameDataInstance.TotalBoosts;
			if(boostCount > 0)
			{
				m_boostCountText.gameObject.SetActive(true);
				m_boostCountText.text = string.Empty + boostCount;
			}
			else
			{
				m_boostCountEmptyText.gameObject.SetActive(true);
			}
		}
		else
		{
			m_boostCountText.gameObject.SetActive(true);
			m_boostCountText.text = "++";
		}
		
		m_rewindCountText.gameObject.SetActive(false);
		m_rewindCountEmptyText.gameObject.SetActive(false);
		if(!scController.GameDataInstance.UnlimitedRewinds)
		{
			int rewindCount = scController.GameDataInstance.TotalRewinds;
			if(rewindCount > 0)
			{
				m_rewindCountText.gameObject.SetActive(true);
				m_rewindCountText.text = string.Empty + rewindCount;
			}
			else
			{
				m_rewindCountEmptyText.gameObject.SetActive(true);
			}
		}
		else
		{
			m_rewindCountText.gameObject.SetActive(true);
			m_rewindCountText.text = "++";
		}
		
		m_tracerCountText.gameObject.SetActive(false);
		m_tracerCountEmptyText.gameObject.SetActive(false);
		if(!scController.GameDataInstance.UnlimitedPredictors)
		{
			int tracerCount = scController.GameDataInstance.TotalTrajectoryPredictors;
			if(tracerCount > 0)
			{
				m_tracerCountText.gameObject.SetActive(true);
				m_tracerCountText.text = string.Empty + tracerCount;
			}
			else
			{
				m_tracerCountEmptyText.gameObject.SetActive(true);
			}
		}
		else
		{
			m_tracerCountText.gameObject.SetActive(true);
			m_tracerCountText.text = "++";
		}
	}
	
	public void CloseSkipLevelPopup()
	{
		m_skipLevelPopupAnimator.enabled = true;
		m_skipLevelPopupAnimator.CrossFade("NewPopUp_Out",0);
	}
	
	/// <summary>
	/// The flag stays set after the first click, even when no next level exists. Further clicks do
	/// nothing until CheckShouldShowSkipLevelPopup resets it.
	/// </summary>
	public void SkipLevelAdClicked()
	{
		if(!m_skipLevelClicked)
		{
			m_skipLevelClicked = true;

			m_targetSkipLevel = scController.GetLevelDataForNextLevel(true);

			if (m_targetSkipLevel != null) {
				scFyberImplementation skipLevelAd = FindObjectOfType<scFyberImplementation> ();
				skipLevelAd.PlayVideoAd (OnAdCompete, "SkipLevelAdActionMenu");
			}
		}
	}

	void OnAdCompete()
	{
		CloseSkipLevelPopup();
		// Unlocks the target chosen at click time, not a freshly looked-up next level.
		scController.GameDataInstance.SetLevelUnlocked(m_targetSkipLevel.Scene, true);
		
		scJSONLevelData data = GetCurrentLevelData();

		if(data != null)
		{
			scAnalyticsLogger analyticsLogger = FindObjectOfType<scAnalyticsLogger>();
			// LevelNum + 1 is the current level's display number, so + 2 labels the next level
			// under the current level's zone.
			int levelID = scController.LevelNum + 2;
			string levelName = scController.m_levelToZoneMapping[data.Scene] + "-" + levelID;

			
			if(analyticsLogger != null)
			{
				string lable = levelName + " (" + m_targetSkipLevel.Scene + ")";
				analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, lable, scAnalyticsLogger.EventLable.LevelSkippedOnLevelSelect, 0);
			}
			Sprite icon = Resources.Load<Sprite>("Icons/SkipLevel");
			// Confirming the award popup runs GotToUnlockedLevel.
			m_awardPrizesPopup.ShowPopup(icon,null,null,levelName,false,LocalisationSystem.Instance.GetText("LABEL_LEVEL_UNLOCKED"),GotToUnlockedLevel);
		}
	}
	
	/// <summary>
	/// Caches on first call, so later calls return the same level even if the current level
	/// changes, until the cache is cleared.
	/// </summary>
	scJSONLevelData GetCurrentLevelData()
	{
		if(m_currentLevelData == null)
		{
			m_currentLevelData = scController.GetLevelDataForCurrentLevel();
		}
		
		return m_currentLevelData;
	}
	
	void GotToUnlockedLevel()
	{
		scCancelLaunch fadeOut = FindObjectOfType<scCancelLaunch>();
		// The fade runs as a coroutine on this component and calls GoToLevelLogic when it
		// finishes.
		StartCoroutine(fadeOut.GoToLevelAfterFade(GoToLevelLogic));
	}
	
	void GoToLevelLogic()
	{
		scController controller = FindObjectOfType<scController>();
		// Advances one level index, which is the level just unlocked by the skip ad.
		scController.setLevel(controller.getLevel() + 1);
		scController.GameDataInstance.LastLevelPlayed = controller.GetLevelNameForLevelNum(controller.getLevel());
		// GetCurrentLevelData is cached on first use, so the cache is cleared for the new level.
		m_currentLevelData = null;
		// LastZonePlayed is updated only when the new level's scene has a zone mapping.
		if(scController.m_levelToZoneMapping.ContainsKey(GetCurrentLevelData().Scene))
		{
			scController.GameDataInstance.LastZonePlayed = scController.m_levelToZoneMapping[GetCurrentLevelData().Scene];
		}
		controller.loadLevel(controller.getLevel());
	}

	
	/// <summary>
	/// Passing false to the close helpers stops them from bringing the challenge panel back,
	/// because it is being closed too.
	/// </summary>
	public void CloseActionMenuLogic()
	{
		scAutomaticQualityDetection.unBlockQualityDetection();
		
		m_UIAnimator.enabled = true;
		m_UIAnimator.CrossFade("UI_In",0);
		
		if(m_challengeEnabled)
		{
			CloseChallengePanel();
		}
		
		if(m_iapPanelShowing)
		{
			CloseIAPPanel(false);
		}
		
		if(m_boostInformationShowing)
		{
			CloseBoostInformation(false);
		}
	}
	
	void CloseChallengePanel()
	{
		m_challengeAnimator.enabled = true;
		m_challengeAnimator.CrossFade("ActionMenuChallenge_Out",0);
	}
	void ShowChallengePanel()
	{
		m_challengeAnimator.enabled = true;
		m_challengeAnimator.CrossFade("ActionMenuChallenge_In",0);
	}
	

	public void ShowOutOfLivesPopup()
	{
		m_outOfLifePopup.ShowPopup();
	}
	
	/// <summary>
	/// The panel's open animation and its two store products are chosen by power-up type. Any boost
	/// info or challenge panel is then hidden so the panels don't overlap. disableAdButton is not
	/// read.
	/// </summary>
	public void ShowIAPPanel(PowerupType powerupType, bool disableAdButton = false)
	{
		m_iapPanelShowing = true;
		m_iapPanelPowerupType = powerupType;
		
		m_powerupIAPAnimator.enabled = true;
		
		m_powerupIAPAnimator.gameObject.SetActive(true);
		switch(powerupType)
		{
		case PowerupType.Boost:
			m_powerupIAPAnimator.CrossFade("ActionMenuAdditionalButtons_Boost_In",0);
			SetUpIAPProducts(m_boostProduct0ID,m_boostProduct1ID,"PRODUCT_TITLE_3BOOSTPACK","PRODUCT_TITLE_6BOOSTPACK");
			break;
		case PowerupType.Rewind:
			m_powerupIAPAnimator.CrossFade("ActionMenuAdditionalButtons_Rewind_In",0);
			SetUpIAPProducts(m_rewindProduct0ID,m_rewindProduct1ID,"PRODUCT_TITLE_3REWINDPACK","PRODUCT_TITLE_6REWINDPACK");
			break;
		case PowerupType.SuperTrajectoryPredictor:
			m_powerupIAPAnimator.CrossFade("ActionMenuAdditionalButtons_Tracer_In",0);
			SetUpIAPProducts(m_tracerProduct0ID,m_tracerProduct1ID,"PRODUCT_TITLE_3PREDICTORPACK","PRODUCT_TITLE_6PREDICTORPACK");
			break;
		}
		// Must follow the type assignment, because the cooldown key includes the power-up type
		// name.
		RefreshFreePowerupButton();
		
		if(m_boostInformationShowing)
		{
			CloseBoostInformation(false);
		}
		if(m_challengeEnabled)
		{
			CloseChallengePanel();
		}
	}
	
	void RefreshFreePowerupButton()
	{
		m_freePowerupTimerText.gameObject.SetActive(false);
		m_freePowerupText.gameObject.SetActive(false);
		
		// Each power-up type has its own watch-time key, so the cooldowns run independently.
		DateTime lastTime = scController.GameDataInstance.GetProfileDateTime(scGameData.LAST_FREE_POWERUP_WATCH_TIME + m_iapPanelPowerupType.ToString());
		
		// The cooldown is TIME_BETWEEN_FREE_POWER_ADS (ten) minutes, not m_minsBetweenFreePowerups.
		// A power-up watched at 12:00 unlocks the button again at 12:10.
		m_targetTime = lastTime.AddMinutes(TIME_BETWEEN_FREE_POWER_ADS);
		
		// While cooling down, the button is locked and the timer label is shown. Once expired, the
		// button is enabled and the normal label is shown.
		if(DateTime.Now < m_targetTime)
		{
			m_freePowerupButton.interactable = false;
			m_freePowerupTimerText.gameObject.SetActive(DateTime.Now < m_targetTime);
		}
		else
		{
			m_freePowerupButton.interactable = true;
			m_freePowerupText.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Runs every frame, but only while the IAP panel is open and the button is locked. When the
	/// deadline passes, RefreshFreePowerupButton unlocks it.
	/// </summary>
	void UpdateFreePowerupButton()
	{
		if(m_iapPanelShowing)
		{
			if(!m_freePowerupButton.interactable)
			{
				if(DateTime.Now < m_targetTime)
				{
					TimeSpan differenceTime = m_targetTime.Subtract(DateTime.Now);
					// Shows minutes and zero-padded seconds, so 7 minutes 5 seconds left reads
					// "7:05".
					m_freePowerupTimerText.text = string.Format("{0}:{1:00}", differenceTime.Minutes, differenceTime.Seconds);
				}
				else
				{
					RefreshFreePowerupButton();
				}
			}
		}
	}
	
	/// <summary>
	/// Store lookups use the bundle ID plus the short product ID, but only the short ID is handed
	/// to the purchase button. If the store is not initialized, localized fallback titles are shown
	/// with blank prices.
	/// </summary>
	void SetUpIAPProducts(string product0ID,string product1ID,string product0LocalisationID,string product1LocalisationID)
	{
		if(m_purchaser.IsInitialized())
		{
			Product pack0 = m_purchaser.StoreController().products.WithID(scController.BUNDLE_ID + product0ID);
			if(pack0 != null)
			{
				string title = pack0.metadata.localizedTitle;
				
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					// On iOS the store title is passed through GetProductNameWithoutPackageName
					// before it is displayed.
					title = scStoreAutomater.GetProductNameWithoutPackageName(title);
				}
				
				
				m_product0.m_titleText.text = title;
				m_product0.m_priceText.text = pack0.metadata.localizedPriceString;
				m_product0.m_menuItemPurchaser.m_productID = product0ID;
				
				
				
				m_product0AutoText.RecaculateTextSizeAfterTextChange();
			}
			
			Product pack1 = m_purchaser.StoreController().products.WithID(scController.BUNDLE_ID + product1ID);
			if(pack1 != null)
			{
				string title = pack1.metadata.localizedTitle;
				
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					title = scStoreAutomater.GetProductNameWithoutPackageName(title);
				}
				
				
				m_product1.m_titleText.text = title;
				m_product1.m_priceText.text = pack1.metadata.localizedPriceString;
				m_product1.m_menuItemPurchaser.m_productID = product1ID;
				m_product1AutoText.RecaculateTextSizeAfterTextChange();
			}
		}
		else
		{
			m_product0.m_titleText.text = LocalisationSystem.Instance.GetText(product0LocalisationID);
			m_product0.m_priceText.text = String.Empty;
			
			m_product1.m_titleText.text = LocalisationSystem.Instance.GetText(product1LocalisationID);
			m_product1.m_priceText.text = String.Empty;
		}
	}
	
	/// <summary>
	/// The out animation is chosen by the type the panel was opened with. The challenge panel
	/// returns only when requested and enabled.
	/// </summary>
	void CloseIAPPanel(bool showChallengeOnClose = true)
	{
		m_iapPanelShowing = false;
		
	
		
		m_powerupIAPAnimator.enabled = true;
		switch(m_iapPanelPowerupType)
		{
		case PowerupType.Boost:
			m_powerupIAPAnimator.CrossFade("ActionMenuAdditionalButtons_Boost_Out",0);
			break;
		case PowerupType.Rewind:
			m_powerupIAPAnimator.CrossFade("ActionMenuAdditionalButtons_Rewind_Out",0);
			break;
		case PowerupType.SuperTrajectoryPredictor:
			m_powerupIAPAnimator.CrossFade("ActionMenuAdditionalButtons_Tracer_Out",0);
			break;
		}
		
		if(showChallengeOnClose && m_challengeEnabled)
		{
			ShowChallengePanel();
		}
	}
	
	public void ShowBoostInformation()
	{
		m_boostInformationShowing = true;
		m_boostInformationAnimator.gameObject.SetActive(true);
		
		m_boostInformationAnimator.enabled = true;
		
		m_boostInformationAnimator.CrossFade("ActionMenuBoostText_In",0);
		if(m_challengeEnabled)
		{
			CloseChallengePanel();
		}
	}
	
	public void CloseBoostInformation(bool showChallengeOnClose = true)
	{
		m_boostInformationShowing = false;
		
		m_boostInformationAnimator.enabled = true;
		
		m_boostInformationAnimator.CrossFade("ActionMenuBoostText_Out",0);
		if(showChallengeOnClose && m_challengeEnabled)
		{
			ShowChallengePanel();
		}
	}
	
	/// <summary>
	/// The purchased item is ignored. Every purchase just refreshes all three power-up labels.
	/// </summary>
	public void PurchaseCompletedCallback(scItemKing.Items item)
	{
		UpdatePowerupText();
	}
	
	public void FreePowerupButtonClicked()
	{
		scFyberImplementation adFram = FindObjectOfType<scFyberImplementation>();
		// The placement name is built from the panel's type, for example "FreeBoostAd".
		adFram.PlayVideoAd(AdFinished,"Free" + m_iapPanelPowerupType.ToString() + "Ad");
	}
	
	public void AdFinished()
	{
		// The watch time is stored before the refresh, so RefreshFreePowerupButton sees the new
		// time and starts a fresh ten-minute lock.
		scController.GameDataInstance.SetProfileDateTime(scGameData.LAST_FREE_POWERUP_WATCH_TIME + m_iapPanelPowerupType.ToString(),DateTime.Now);
		
		switch(m_iapPanelPowerupType)
		{
		case PowerupType.Boost:
			scController.GameDataInstance.TotalBoosts ++;
			break;
		case PowerupType.Rewind:
			scController.GameDataInstance.TotalRewinds++;
			break;
		case PowerupType.SuperTrajectoryPredictor:
			scController.GameDataInstance.TotalTrajectoryPredictors++;
			break;
		}
		
		
		RefreshFreePowerupButton();
		UpdatePowerupText();
		// Uses the default close, which brings the challenge panel back if it is enabled.
		CloseIAPPanel();
	}
}
