using System;
using UnityEngine.SceneManagement;
using Xunit;

// Lives: spent on each death, the wait for the refill after the last, the out-of-lives popup.
public class LivesTests : GameTest
{
    static string LivesText { get { return Find<scTotalLivesDisplay>().m_totalLives.text; } }

    // The time lives ran out, that many seconds ago.
    static void LivesRanOut(int secondsAgo)
    {
        scController.GameDataInstance.SetProfileDateTime(scGameData.LIVES_EMPTY_TIME, DateTime.Now.AddSeconds(-secondsAgo));
    }

    [Fact]
    public void RunningOutOfLivesThenTheRefillWhenTheWaitIsOver()
    {
        scGameData data = scController.GameDataInstance;
        data.TotalLives = 2;
        data.SetProfileBoolAndSave(scGameData.REWIND_TUTORIAL_COMPLETED, true);

        Run("scene LevelDeathScene", "frames 1");
        Assert.Equal("2", LivesText);
        Crash();
        Assert.Equal(1, data.TotalLives);
        Assert.Equal("1", LivesText);

        // Retry: the level again after the fade, no second life for the same death.
        Run("press scCancelLaunch.restartLevel", "frames 70");
        Assert.Equal(1, data.TotalLives);
        Crash();
        Assert.Equal(0, data.TotalLives);
        Assert.StartsWith("19:", LivesText);
        Assert.True((DateTime.Now - data.GetProfileDateTime(scGameData.LIVES_EMPTY_TIME)).TotalSeconds < 60);

        // Retry with none left: the out-of-lives popup with the same countdown and the store's price.
        Run("press scCancelLaunch.restartLevel", "frames 1");
        scOutOfLifePopup popup = Find<scOutOfLifePopup>();
        Assert.Equal("OutOfLives_In", popup.m_popupAnimator.currentState);
        Assert.StartsWith("19:", popup.m_timeRemainingText.text);
        Assert.Equal("$0.99", popup.m_iapPriceText.text);
        Assert.Equal("LevelDeathScene", SceneManager.GetActiveScene().name);

        // Half the wait gone: no life yet, hearts half full. The wait over: five lives back, the count shown, the popup closes.
        LivesRanOut(scController.LIFE_RECHARGE_TIME / 2);
        Run("frames 1");
        Assert.Equal(0, data.TotalLives);
        Assert.Equal(0.5f, popup.m_heartFillImages[0].fillAmount, 2);
        Assert.StartsWith("9:5", popup.m_timeRemainingText.text);
        LivesRanOut(scController.LIFE_RECHARGE_TIME + 1);
        Run("frames 2");
        Assert.Equal(scController.LIFE_RECHARGE_AMOUNT, data.TotalLives);
        Assert.Equal("5", LivesText);
        Assert.Equal("NewPopUp_Out", popup.m_popupAnimator.currentState);
    }

    // A rewind after the last life puts back the life the ship had where it landed: the display shows
    // the count again, not the countdown.
    [Fact]
    public void TheDisplayShowsTheCountAgainWhenARewindGivesALifeBack()
    {
        scGameData data = scController.GameDataInstance;
        data.TotalLives = 1;
        data.SetProfileBoolAndSave(scGameData.REWIND_TUTORIAL_COMPLETED, true);
        Run("scene LevelTutorialScene");
        LandOnThePlainPlanet();
        Find<scController>().death(true);
        Run("frames 1");
        Assert.StartsWith("19:", LivesText);

        Run("press scCancelLaunch.RewindButtonClicked", "frames 60");
        Assert.Equal(1, data.TotalLives);
        Assert.Equal("1", LivesText);
    }

    [Fact]
    public void UnlimitedLivesSpendNoneAndHideTheDisplay()
    {
        scGameData data = scController.GameDataInstance;
        data.TotalLives = 3;
        data.HasUnlimitedLives = true;
        Run("scene Level1_3Scene", "frames 2");
        Assert.Null(Find<scTotalLivesDisplay>());

        Run("press scCancelLaunch.pauseGame", "press scCancelLaunch.quitPressed", "frames 2");
        Assert.True(Find<scController>().getIsDead());
        Assert.Equal(3, data.TotalLives);
    }

    // Refill now: the ad gives LIFE_RECHARGE_AMOUNT lives once, however often it is pressed, until the
    // popup is shown again.
    [Fact]
    public void TheAdRefillsOncePerPopup()
    {
        scGameData data = scController.GameDataInstance;
        data.TotalLives = 0;
        LivesRanOut(10);
        Run("scene Level1_3Scene", "frames 2", "press scCancelLaunch.restartClicked", "frames 1");
        scOutOfLifePopup popup = Find<scOutOfLifePopup>();
        Assert.Equal("OutOfLives_In", popup.m_popupAnimator.currentState);

        Run("press scOutOfLifePopup.RefillNowClicked", "press scOutOfLifePopup.RefillNowClicked", "frames 1");
        Assert.Equal(scController.LIFE_RECHARGE_AMOUNT, data.TotalLives);
        Assert.Equal("NewPopUp_Out", popup.m_popupAnimator.currentState);

        data.TotalLives = 0;
        Run("press scCancelLaunch.restartClicked", "press scOutOfLifePopup.RefillNowClicked", "frames 1");
        Assert.Equal(scController.LIFE_RECHARGE_AMOUNT, data.TotalLives);
    }
}
