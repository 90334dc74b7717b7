/*
 * Checks that labels and looked-up texts follow the machine's language. A label is built with a
 * localisation component, or Resources.folder is pointed at a temporary folder holding a test CSV,
 * and then LocalisationSystem.Instance is read. Where a test needs a second setup, it calls
 * Restart() and then sets the files and the language again before the next read. Fonts and
 * direction are checked through the static m_font and m_RightToLeft fields.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalisationTests : GameTest
{
    /// <summary>
    /// Builds a label whose own text is "Fixed" and attaches the given component to it. The Text is
    /// returned so callers can read the text and font the component left on it.
    /// </summary>
    static Text LocalisedText(string id, Type component)
    {
        Text text = null;
        EngineHost.Build(() =>
        {
            text = SceneKit.Label("Label", null, "Fixed");
            // Any other type, such as UI_FontChanger, is added bare with no ID.
            if (component == typeof(UI_LocalisationText)) text.gameObject.AddComponent<UI_LocalisationText>().m_localisationID = id;
            else text.gameObject.AddComponent(component);
        });
        return text;
    }

    // A localisation file of the test's own, for the rules the shipped file has no row for.
    static void UseFiles(string csv)
    {
        // The "N" format gives 32 hex digits with no dashes. Each call gets a new folder, so
        // setting up again after Restart() never collides with the earlier copy.
        string folder = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Localisation"));
        File.WriteAllText(Path.Combine(folder, "Localisation", "Localisations.csv"), csv);
        // LanguageData.json is copied unchanged from the current folder, so only the CSV differs
        // from the shipped files.
        File.Copy(Path.Combine(Resources.folder, "Localisation", "LanguageData.json"), Path.Combine(folder, "Localisation", "LanguageData.json"));
        Resources.folder = folder;
    }

    [Fact]
    public void TextShowsItsRowInTheMachinesLanguageAfterAwake()
    {
        Assert.Equal("Tap to begin", LocalisedText("TITLE_BEGIN", typeof(UI_LocalisationText)).text);
        Assert.Equal("Sorry, your purchases could not be restored.", LocalisationSystem.Instance.GetText("TEXT_RESTOREPURCHASEFAIL"));
        // An unknown ID gives "NO TEXT FOUND", which differs from MISSING_LOCALISATION for a row
        // that exists with no text.
        Assert.Equal("NO TEXT FOUND", LocalisationSystem.Instance.GetText("NOT_AN_ID"));
        // English sets no font, which the FontChanger test below relies on.
        Assert.Null(LocalisationSystem.m_font);
    }

    [Fact]
    public void EmptyCellIsMarkedAndFirstOfTwoRowsWins()
    {
        // Row A appears twice, B has an empty English cell, C ends with a quoted cell holding a
        // comma and has no French column, and D's French cell is an empty last cell.
        const string csv = "ID,English,French\r\nA,first,premier\r\nA,second,second\r\nB,,vide\r\nC,\"one, two\"\r\nD,last,\r\n";
        UseFiles(csv);
        // The first of the duplicate rows is used, so the answer is "first", not "second".
        Assert.Equal("first", LocalisationSystem.Instance.GetText("A"));
        Assert.Equal("MISSING_LOCALISATION", LocalisationSystem.Instance.GetText("B"));
        // A quoted last cell loses its quotes and the line ending.
        Assert.Equal("one, two", LocalisationSystem.Instance.GetText("C"));

        // In French: a row that stops before the column, or ends with an empty cell, has no text.
        Restart();
        UseFiles(csv);
        Application.systemLanguage = SystemLanguage.French;
        Assert.Equal("premier", LocalisationSystem.Instance.GetText("A"));
        // Row C has only two cells, so the French column is past its end.
        Assert.Equal("MISSING_LOCALISATION", LocalisationSystem.Instance.GetText("C"));
        Assert.Equal("MISSING_LOCALISATION", LocalisationSystem.Instance.GetText("D"));
    }

    [Fact]
    public void AnotherLanguagePicksItsColumnFontAndDirection()
    {
        // Fixed text takes the font even when it is the first to use the table.
        Application.systemLanguage = SystemLanguage.French;
        Assert.Equal("FrenchFont", LocalisedText(null, typeof(UI_FontChanger)).font.name);
        Restart();
        Application.systemLanguage = SystemLanguage.French;
        Assert.Equal("FrenchFont", LocalisedText(null, typeof(UI_LocalisationText)).font.name);

        // No Restart() comes before this, so the table is already loaded in French.
        Text text = LocalisedText("TITLE_BEGIN", typeof(UI_LocalisationText));
        Assert.Equal("Touchez pour commencer", text.text);
        Assert.Equal("FrenchFont", text.font.name);
        // French leaves the right-to-left flag off.
        Assert.False(LocalisationSystem.m_RightToLeft);
    }

    [Fact]
    public void SceneLabelsShowTheirRowAndTheLanguagesFont()
    {
        Application.systemLanguage = SystemLanguage.French;
        // Run's "show" output lists visible texts as "text Name: value".
        Assert.Contains("text QualityHigh: Haute", Run("scene LevelSelect", "frames 2", "show"));
        Assert.Equal("FrenchFont", Find<scGlobalMenuController>().m_frontInstructionText.font.name);
    }

    [Fact]
    public void FontChangerKeepsTheFontInEnglish()
    {
        LocalisationSystem.Instance.GetText("TITLE_BEGIN");
        LocalisationSystem.m_font = new Font();
        // A font set after an English lookup is still not applied, so the label's font stays null.
        Assert.Null(LocalisedText(null, typeof(UI_FontChanger)).font);
    }
}
