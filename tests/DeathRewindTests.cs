/*
 * Crashes the ship in LevelDeathScene with GameTest's helpers, presses the action menu's handlers,
 * and checks the lives and power-up counts held in the game data, along with the menu's animator
 * states. The rewind tests cover three cases: the free tutorial rewind, the spent rewind after it,
 * and a rewind pressed before any landing. Other tests cover the skip-level popup's fifth-attempt
 * rule, the separate ten-minute cooldown for each free power-up type, the five-minute wait of the
 * free power-ups offer, and unlimited power-ups. Rolls samples the random offer check thirty times
 * so a seeded run can assert whether any roll came up true.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Death, rewind and the action menu's power-ups and popups, in LevelDeathScene: the ship flies
// up to the plain planet, and from there (or from the start planet) at the death planet.
public class DeathRewindTests : GameTest
{
    [Fact]
    public void ACrashOpensTheMenuAsDiedAndARewindPutsTheShipBackWithItsLives()
    {
        Run("scene LevelDeathScene");
        LandOnThePlainPlanet();
        scRocket rocket = Rocket;
        Crash();
        scActionMenu menu = Find<scActionMenu>();
        Assert.False(rocket.m_shipModel.activeSelf);
        // The crash has taken one life, so the count has dropped to 4.
        Assert.Equal(4, Data.TotalLives);
        Assert.True(scController.Paused);
        Assert.Equal("ActionMenu_In", menu.GetComponent<Animator>().currentState);
        Assert.True(menu.m_retryButton.activeSelf);
        Assert.False(menu.m_continueButton.activeSelf);
        // The first death with a landing recorded runs the rewind tutorial: its rewind is free.
        Assert.True(Find<scRewindTutorialController>().RewindTutorialInProgress);

        Run("press scCancelLaunch.RewindButtonClicked", "frames 5");
        Assert.False(menu.GetComponent<Animator>().enabled);
        Assert.False(scController.Paused);
        Assert.True(rocket.m_shipModel.activeSelf);
        Assert.True(rocket.getIsAttached());
        Assert.Equal("Planet", rocket.getAttachedAsteroid().name);
        // The rewind gives back the life the crash took, so the count goes from 4 to 5. As the
        // tutorial rewind, it leaves the single rewind unspent.
        Assert.Equal(5, Data.TotalLives);
        Assert.Equal(1, Data.TotalRewinds);
        Assert.True(Data.GetProfileBool(scGameData.REWIND_TUTORIAL_COMPLETED));

        // After the tutorial a rewind is spent.
        Run("frames 60");
        // For this second crash, Crash aims from the plain planet, because the rewind put the ship
        // back there.
        Crash();
        Assert.False(Find<scRewindTutorialController>().RewindTutorialInProgress);
        Run("press scCancelLaunch.RewindButtonClicked", "frames 5");
        Assert.Equal("Planet", rocket.getAttachedAsteroid().name);
        Assert.Equal(5, Data.TotalLives);
        // This rewind is spent: the count goes from 1 to 0, yet the life still comes back.
        Assert.Equal(0, Data.TotalRewinds);
    }

    [Fact]
    public void NoRewindBeforeALandingIsRecorded()
    {
        Run("scene LevelDeathScene", "frames 1");
        Crash();
        Assert.False(Find<scRewindTutorialController>().RewindTutorialInProgress);

        // With no landing recorded, the press changes nothing. The ship stays dead and paused, and
        // both counts keep their values.
        Run("press scCancelLaunch.RewindButtonClicked", "frames 5");
        Assert.True(Find<scController>().getIsDead());
        Assert.True(scController.Paused);
        Assert.Equal(4, Data.TotalLives);
        Assert.Equal(1, Data.TotalRewinds);

        // With none left the store panel offers rewind packs instead.
        Data.TotalRewinds = 0;
        Run("press scCancelLaunch.RewindButtonClicked", "frames 1");
        Assert.Equal("ActionMenuAdditionalButtons_Rewind_In", Find<scActionMenu>().m_powerupIAPAnimator.currentState);
        Assert.True(Find<scController>().getIsDead());
    }

    [Fact]
    public void TheSkipLevelPopupComesEveryFifthAttemptWithALifeLeftAndLeadsToTheNextLevel()
    {
        Run("scene LevelDeathScene", "frames 1");
        // Attempts 1 to 4 each fail the check before their increment. After four increments, the
        // fifth attempt qualifies.
        for (int attempts = 1; attempts < 5; attempts++)
        {
            Assert.False(scActionMenu.ShouldShowSkipLevelPopup(), "attempt " + attempts);
            Data.IncrementNumberOfAttemptsBeforeLevelCompleted("LevelDeathScene");
        }
        Assert.True(scActionMenu.ShouldShowSkipLevelPopup());
        // With no lives left, the popup is withheld even on a fifth attempt.
        Data.TotalLives = 0;
        Assert.False(scActionMenu.ShouldShowSkipLevelPopup());

        // A crash on the fifth attempt that leaves a life: the popup; its ad unlocks the next level.
        Data.TotalLives = 2;
        Crash();
        scActionMenu menu = Find<scActionMenu>();
        Assert.True(menu.m_skipLevelPopupAnimator.gameObject.activeInHierarchy);
        Assert.Equal("NewPopUp_In", menu.m_skipLevelPopupAnimator.currentState);
        Run("press scActionMenu.SkipLevelAdClicked", "frames 1");
        // Watching the ad unlocks Level1_5Scene and clears the popup's condition. The prize popup
        // is titled with the new level's short name.
        Assert.True(Data.GetLevelUnlocked("Level1_5Scene"));
        Assert.False(scActionMenu.ShouldShowSkipLevelPopup());
        Assert.Equal("1-5", menu.m_awardPrizesPopup.m_titleText.text);
        // Seventy frames leave time for the next level to load after the prize button.
        Run("press scAwardPrizesPopup.ButtonClicked", "frames 70");
        Assert.Equal("Level1_5Scene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FreePowerupsKeepTheirCooldowns()
    {
        Run("scene LevelDeathScene", "frames 30");
        scActionMenu menu = Find<scActionMenu>();
        // With no boosts left, the boost press opens the purchase panel instead, and that panel
        // offers the free power-up.
        Data.TotalBoosts = 0;
        Run("press scCancelLaunch.pauseGame", "press scCancelLaunch.BoostButtonClicked", "frames 1");
        Assert.True(menu.m_freePowerupButton.interactable);
        Run("press scActionMenu.FreePowerupButtonClicked", "frames 1");
        Assert.Equal(1, Data.TotalBoosts);

        // Ten minutes for that kind only: the boost panel counts down, the rewind panel's button is free.
        menu.ShowIAPPanel(PowerupType.Boost);
        Run("frames 1");
        Assert.False(menu.m_freePowerupButton.interactable);
        // The timer reads minutes and seconds. Just after a watch, about 9:5x is left of the ten
        // minutes.
        Assert.Matches("^9:5[0-9]$", menu.m_freePowerupTimerText.text);
        menu.ShowIAPPanel(PowerupType.Rewind);
        Assert.True(menu.m_freePowerupButton.interactable);
        // The key is the prefix joined with the type's name, so each power-up type keeps its own
        // watch time.
        string boostWatched = scGameData.LAST_FREE_POWERUP_WATCH_TIME + PowerupType.Boost;
        // A watch 9.5 minutes ago leaves 10 - 9.5 = 0.5 minutes, and the one frame run after it
        // brings the display to 0:29.
        Data.SetProfileDateTime(boostWatched, DateTime.Now.AddMinutes(-9.5));
        menu.ShowIAPPanel(PowerupType.Boost);
        Run("frames 1");
        Assert.Equal("0:29", menu.m_freePowerupTimerText.text);
        // At 10.5 minutes the cooldown has passed, so the button is free again.
        Data.SetProfileDateTime(boostWatched, DateTime.Now.AddMinutes(-10.5));
        menu.ShowIAPPanel(PowerupType.Boost);
        Assert.True(menu.m_freePowerupButton.interactable);

        // The free power-ups offer after a death: shown, it waits five minutes before it may come again.
        Data.SetProfileBoolAndSave(scAnalyticsLogger.EventLable.FirstTimeBoostUsed.ToString(), true);
        // Seed 7 fixes the thirty rolls. Before any offer has been shown, at least one of them
        // comes up true.
        UnityEngine.Random.InitState(7);
        Assert.Contains(true, Rolls());
        menu.m_freePowerupWindow.PreLoadPopup(scSpecialOfferPopupController.OfferType.FreePowerups);
        menu.m_freePowerupWindow.ShowPopUp();
        Assert.DoesNotContain(true, Rolls());
        // Six minutes is past the five-minute wait, so the rolls can come up true again.
        Data.SetProfileDateTime(scGameData.TIME_LAST_FREE_POWERUP_SHOWED, DateTime.Now.AddMinutes(-6));
        Assert.Contains(true, Rolls());
    }

    static bool[] Rolls()
    {
        bool[] rolls = new bool[30];
        for (int i = 0; i < rolls.Length; i++) rolls[i] = scActionMenu.ShouldShowFreePowerupWindow();
        return rolls;
    }

    [Fact]
    public void UnlimitedPowerupsAreNeverSpent()
    {
        Run("scene LevelDeathScene", "frames 30");
        // All three unlimited flags are set, and the tutorial is marked done so that the later
        // rewind is not the free tutorial one.
        Data.UnlimitedBoosts = true;
        Data.UnlimitedRewinds = true;
        Data.UnlimitedPredictors = true;
        Data.SetProfileBoolAndSave(scGameData.REWIND_TUTORIAL_COMPLETED, true);

        Run("press scCancelLaunch.pauseGame", "press scCancelLaunch.SuperTrajectoryButtonClicked", "frames 1");
        Assert.True(Find<scController>().SuperTrajectoryPredictorActivated);

        // A swipe in flight boosts (the controls wake 0.1 s after the menu closes).
        Run("frames 10");
        Launch();
        Run("frames 10", "touch 540 960", "frames 5", "move 800 960", "frames 2", "release", "frames 1");
        Assert.True(Rocket.BoostActive);

        // Ninety frames let the boosted ship land on the plain planet before it is crashed from
        // there.
        Run("frames 90");
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);
        Crash();
        Run("press scCancelLaunch.RewindButtonClicked", "frames 5");
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);

        // Each count stays at 1 after the predictor, the boost and the rewind have all been used.
        Assert.Equal(1, Data.TotalTrajectoryPredictors);
        Assert.Equal(1, Data.TotalBoosts);
        Assert.Equal(1, Data.TotalRewinds);
    }
}
