/*
 * Each test builds a single label through Label, runs frames through EngineHost, then checks the
 * label's local position and whether the formatter has switched itself off. With the stub's plain
 * measure, a 10-unit font makes "Short" 50 wide, while Long's 42 characters make it 420 wide, more
 * than the 200 wide box.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules of UI_AutoTextFormatter on labels of the test's own: 10 units a character, in a 200 wide box.
public class AutoTextRuleTests : GameTest
{
    const string Long = "A label far too long to fit inside its box";

    static UI_AutoTextFormatter Label(string text, UI_AutoTextFormatter.TickerType type = UI_AutoTextFormatter.TickerType.Horizontal)
    {
        UI_AutoTextFormatter formatter = null;
        EngineHost.Build(() =>
        {
            var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
            Text label = SceneKit.Label("Label", canvas, text);
            label.fontSize = 10;
            label.rectTransform.sizeDelta = new Vector2(200, 30);
            // A horizontal ticker gets Overflow, so the stub measures its text as one line. A
            // vertical ticker gets Wrap, so its height grows with the wrapped lines: Long three
            // times with two spaces is 128 characters, and ceil(1280 / 200) gives 7 lines, 70
            // high, in a 30 high box.
            label.horizontalOverflow = type == UI_AutoTextFormatter.TickerType.Horizontal ? HorizontalWrapMode.Overflow : HorizontalWrapMode.Wrap;
            formatter = label.gameObject.AddComponent<UI_AutoTextFormatter>();
            formatter.m_tickerType = type;
        });
        return formatter;
    }

    static float X(UI_AutoTextFormatter f) { return f.GetComponent<Text>().transform.localPosition.x; }
    static float Y(UI_AutoTextFormatter f) { return f.GetComponent<Text>().transform.localPosition.y; }

    [Fact]
    public void FittingLabelNeverTicksAndTurnsItselfOff()
    {
        UI_AutoTextFormatter f = Label("Short");
        // The position after two frames is the baseline, and the next 200 frames must leave it
        // unchanged.
        EngineHost.Frames(2);
        float x = X(f);
        EngineHost.Frames(200);
        Assert.Equal(x, X(f));
        Assert.False(f.enabled);
        // A label that fits keeps its original parent, unlike the long scene title, which ends up
        // under an AutoMask_ parent.
        Assert.Equal("Canvas", f.transform.parent.name);
    }

    [Fact]
    public void RightToLeftStartsFromTheEndAndMovesRightFirst()
    {
        // The same label is built left-to-right first, only to get a start position to compare
        // against.
        UI_AutoTextFormatter leftToRight = Label(Long);
        EngineHost.Frames(2);
        float leftToRightStart = X(leftToRight);
        EngineHost.Reset();
        LocalisationSystem.m_RightToLeft = true;
        UI_AutoTextFormatter f = Label(Long);
        EngineHost.Frames(2);
        float start = X(f);
        Assert.True(start < leftToRightStart);
        EngineHost.Frames(120);
        Assert.True(X(f) > start);
    }

    [Fact]
    public void VerticalTickerWaitsTwiceAsLong()
    {
        UI_AutoTextFormatter f = Label(Long + " " + Long + " " + Long, UI_AutoTextFormatter.TickerType.Vertical);
        EngineHost.Frames(2);
        float start = Y(f);
        // After 150 frames the vertical label must not have moved yet, and after 200 frames it
        // must have. The test name puts this span at twice the horizontal wait.
        EngineHost.Frames(150);
        Assert.Equal(start, Y(f));
        EngineHost.Frames(50);
        Assert.True(Y(f) > start);
    }

    [Fact]
    public void RecalculatingAfterTheTextChangesDecidesAgain()
    {
        UI_AutoTextFormatter f = Label(Long);
        EngineHost.Frames(150);
        f.GetComponent<Text>().text = "Short";
        // The text is shortened to 5 characters (50 wide), so after recalculating, the label must
        // come back to x = 0 and switch off.
        f.RecaculateTextSizeAfterTextChange();
        EngineHost.Frames(2);
        Assert.Equal(0f, X(f));
        Assert.False(f.enabled);
    }
}
