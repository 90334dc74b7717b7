using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// In-level controls and the pause menu: the hold ring, the trajectory preview, the swipe boost,
// and the action menu's pause, resume, restart, quit and level select.
public class InLevelControlTests : GameTest
{
    static scActionMenu Menu { get { return Find<scActionMenu>(); } }

    static Transform PlainPlanet { get { return GameObject.Find("Planet").transform; } }

    [Fact]
    public void PauseStopsTimeAndShowsTheMenuResumeGoesOnRestartReloads()
    {
        scController.GameDataInstance.UnlimitedRewinds = true;
        Run("scene Level1_3Scene", "frames 60", "press scCancelLaunch.pauseGame", "frames 1");
        Assert.True(scController.Paused);
        float angle = PlainPlanet.eulerAngles.z;
        Run("frames 30");
        Assert.Equal(angle, PlainPlanet.eulerAngles.z);

        // The menu as Paused: the level's name, the power-up counts, Continue, and this level's challenge.
        Assert.Equal("Level 1-3", Menu.m_levelTitleText.text);
        Assert.Equal("1", Menu.m_boostCountText.text);
        Assert.Equal("++", Menu.m_rewindCountText.text);
        Assert.Equal("1", Menu.m_tracerCountText.text);
        Assert.True(Menu.m_continueButton.activeSelf);
        Assert.False(Menu.m_retryButton.activeSelf);
        Assert.True(Menu.m_challengePanel.activeSelf);
        Assert.Equal("ActionMenu_In", Find<scCancelLaunch>().m_actionMenuAnimator.currentState);

        Run("press scCancelLaunch.resumeGame", "frames 30");
        Assert.False(scController.Paused);
        Assert.NotEqual(angle, PlainPlanet.eulerAngles.z);
        Assert.Equal("UI_In", Menu.m_UIAnimator.currentState);

        scRocket before = Rocket;
        Run("press scCancelLaunch.restartClicked", "frames 1");
        Assert.Equal("Level1_3Scene", SceneManager.GetActiveScene().name);
        Assert.True(before == null, "the level was reloaded");
        Assert.Equal(0f, PlainPlanet.eulerAngles.z, 0);
    }

    [Fact]
    public void QuitSpendsTheAttemptAndOpensTheMainMenuLevelSelectOpensTheLevelSelect()
    {
        int lives = scController.GameDataInstance.TotalLives;

        Run("scene Level1_3Scene", "frames 30", "press scCancelLaunch.pauseGame", "press scCancelLaunch.quitPressed", "frames 70");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.Equal(lives - 1, scController.GameDataInstance.TotalLives);
        Assert.Equal(scGlobalMenuController.MenuState.Menu, Find<scGlobalMenuController>().CurrentMenuState);
        Assert.False(scController.Paused);

        Run("scene Level1_3Scene", "frames 30", "press scCancelLaunch.pauseGame", "press scCancelLaunch.levelSelectedPressed", "frames 70");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.Equal(scGlobalMenuController.MenuState.LevelSelectScreen, Find<scGlobalMenuController>().CurrentMenuState);
        Assert.Equal(lives - 1, scController.GameDataInstance.TotalLives);
    }

    // Held on the start planet: the ring shows after 0.4 s (the 25th frame of 1/60 s), the path after
    // 0.5 s (the 31st), ending on the planet the ship then lands on. A finger dragged out of the ring cancels.
    [Fact]
    public void TheRingShowsAfterPoint4SecondsAndThePathAfterPoint5()
    {
        Run("scene LevelTutorialScene", "frames 30", "touch 540 960", "frames 24");
        scTouchHold ring = Find<scTouchHold>();
        LineRenderer path = Find<scTrajectoryPredictor>().GetComponent<LineRenderer>();
        Assert.Null(ring.m_animator.currentState);
        Run("frames 1");
        Assert.Equal("TouchHold_In", ring.m_animator.currentState);
        Run("frames 5");
        Assert.False(path.enabled);
        Run("frames 1");
        Assert.True(path.enabled);
        Vector3 end = path.GetPosition(path.positionCount - 1);
        Assert.InRange(Vector3.Distance(end, PlainPlanet.position), LevelScenes.PlanetRadius, LevelScenes.PlanetRadius + 0.3f);

        Run("release", "frames 1");
        Assert.Equal("TouchHold_OutInside", ring.m_animator.currentState);
        Assert.False(path.enabled);
        Run("frames 120");
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);

        // Dragged out of the ring's 300-point safe area and released there: no launch.
        Run("touch 540 960", "frames 30", "move 900 960", "frames 2", "release", "frames 2");
        Assert.Equal("TouchHold_OutOutside", ring.m_animator.currentState);
        Assert.True(Rocket.getIsAttached());
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);
    }

    // In flight: a still tap, and a swipe on the menu whose release resumes the game in that frame, do not
    // boost; a swipe does, and spends a boost.
    [Fact]
    public void AStillTapOrAMenuTouchNeverBoosts()
    {
        scGameData data = scController.GameDataInstance;
        Run("scene LevelTutorialScene", "frames 30", "touch 540 960", "frames 2", "release", "frames 5");
        Assert.False(Rocket.getIsAttached());

        Run("touch 540 960", "frames 6", "release", "frames 1");
        Assert.False(Rocket.BoostActive);

        Run("press scCancelLaunch.pauseGame", "touch 540 960", "frames 3", "move 800 960", "frames 3", "release",
            "press scCancelLaunch.resumeGame", "frames 1");
        Assert.False(scController.Paused);
        Assert.False(Rocket.BoostActive);
        Assert.Equal(1, data.TotalBoosts);

        Run("touch 540 960", "frames 3", "move 800 960", "frames 3", "release", "frames 1");
        Assert.True(Rocket.BoostActive);
        Assert.Equal(0, data.TotalBoosts);
    }

    [Fact]
    public void ALevelWithoutAChallengeShowsNoChallengePanel()
    {
        Run("scene Level1_5Scene", "frames 30", "press scCancelLaunch.pauseGame", "frames 1");
        Assert.True(scController.Paused);
        Assert.False(Menu.m_challengePanel.activeSelf);
        Assert.Null(Menu.m_challengeAnimator.currentState);
    }
}
