using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scrolling labels in the level UI the example builds: the power-up panel's pack titles.
public class AutoTextSceneTests : GameTest
{
    [Fact]
    public void ALongPackTitleInThePowerupPanelScrollsWaitsAndTurnsBack()
    {
        // With no predictor left, the pause menu's predictor button opens the power-up panel, whose
        // pack titles the store stand-in gives as long product names.
        scController.GameDataInstance.TotalTrajectoryPredictors = 0;
        Run("scene LevelTutorialScene", "frames 60", "press scCancelLaunch.pauseGame", "frames 30",
            "press scCancelLaunch.SuperTrajectoryButtonClicked", "frames 1");
        scActionMenu menu = Find<scActionMenu>();
        Text title = menu.m_product0.m_titleText;
        Assert.Equal(scController.BUNDLE_ID + "3predictors", title.text);
        Assert.StartsWith("AutoMask_", title.transform.parent.name);
        Transform t = title.transform;
        float start = t.localPosition.x;

        // It waits 1.5 s, then moves left until its end shows, waits 1.5 s there and turns back.
        Run("frames 88");
        Assert.Equal(start, t.localPosition.x);
        Run("frames 8");
        Assert.True(t.localPosition.x < start);
        float previous = t.localPosition.x;
        int still = 0;
        for (int i = 0; i < 600 && t.localPosition.x <= previous; i++)
        {
            previous = t.localPosition.x;
            Run("frames 1");
            if (t.localPosition.x == previous) still++;
        }
        Assert.True(t.localPosition.x > previous, "it turned back");
        Assert.InRange(still, 89, 92);
        Assert.True(previous + LayoutUtility.GetPreferredWidth(title.rectTransform) / 2 < 150f + 10f, "its end was inside the 300 wide box");
    }
}
