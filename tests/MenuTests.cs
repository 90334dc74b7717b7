/*
 * Drives the LevelSelect scene through Run commands: screen touches, frame steps, "press
 * Type.Method args" to call button handlers, and "show" to return the visible texts. Assertions
 * read the menu controller's state, the active scene and the save data in Data. The taps go from
 * the title to the main menu, then to zone select, level select and a level, as well as settings
 * and popups. One test copies the whole resource folder to a temporary place and edits the zone
 * file before the scene loads.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The LevelSelect scene: title, main menu, settings, zone select and level select.
public class MenuTests : GameTest
{
    // A tap on a ring item: the finger down for a frame (it stops the ring's snap), then the button's OnClick.
    static string Tap(string type, string label)
    {
        // The label is passed as the rest of the command, spaces included, as in "1 - 3". The
        // returned string is whatever Run returns for the sequence.
        return Run("touch 540 900", "frames 1", "release", "press " + type + ".UIButtonClicked " + label);
    }

    /// <summary>
    /// The controller is looked up on each read, so the value follows a reloaded scene.
    /// </summary>
    static scGlobalMenuController.MenuState State { get { return Find<scGlobalMenuController>().CurrentMenuState; } }

    static scZoneMenuItem ZoneItem(int zoneNumber)
    {
        // Single throws when no item, or more than one, has the zone number, so the test fails
        // there rather than checking the wrong item.
        return UnityEngine.Object.FindObjectsOfType<scZoneMenuItem>().Single(z => z.ZoneData.ZoneNumber == zoneNumber);
    }

    [Fact]
    public void TitleThroughZoneAndLevelSelectIntoALevel()
    {
        // Level 3 is unlocked so that its item can be loaded from the list.
        Data.SetLevelUnlocked("Level1_3Scene");

        string title = Run("scene LevelSelect", "frames 3", "show");
        Assert.Contains("text TapToStart: Tap to begin", title);

        // Any touch on the title moves the menu to the Menu state.
        Run("touch 500 500", "frames 2", "release", "frames 2");
        Assert.Equal(scGlobalMenuController.MenuState.Menu, State);

        Run("press scGlobalMenuController.ChangeToZoneSelect", "frames 30");
        Assert.Equal(scGlobalMenuController.MenuState.ZoneSelectScreen, State);
        Tap("scZoneSelectController", "1");
        Run("frames 30");
        Assert.Equal(scGlobalMenuController.MenuState.LevelSelectScreen, State);

        // 1 - 3 is off the centre: the first tap scrolls it there, the second loads it.
        Tap("scLevelSelectController", "1 - 3");
        // The 90 frames let the list settle with 1 - 3 at the centre before the second tap.
        Run("frames 90");
        Tap("scLevelSelectController", "1 - 3");
        // The list runs last-to-first: the item's index maps back to the third level of the zone.
        Assert.Equal(2, scController.LevelNum);
        Run("frames 70");

        Assert.Equal("Level1_3Scene", SceneManager.GetActiveScene().name);
    }

    // A zone with more levels than the level item pool holds at first still lists them all.
    [Fact]
    public void AZoneWithElevenLevelsListsThemAll()
    {
        // The folder copy keeps each file's path relative to Resources.folder, so the edit below
        // changes only the copy.
        string folder = Path.Combine(Path.GetTempPath(), "levels-" + Guid.NewGuid().ToString("N"));
        foreach (string file in Directory.GetFiles(Resources.folder, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(Resources.folder, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string zone1 = Path.Combine(folder, "Levels", "Zone1.json");
        // A new entry named 1-0, pointing at LevelExtraScene, is inserted before 1-1. The match
        // needs the exact spacing of the file's text; without it nothing changes and the assertion
        // on 1 - 11 fails.
        File.WriteAllText(zone1, File.ReadAllText(zone1).Replace("{\"LevelName\": \"1-1\"", "{\"LevelName\": \"1-0\", \"LevelScene\": \"LevelExtraScene\"}, {\"LevelName\": \"1-1\""));
        Resources.folder = folder;

        Run("scene LevelSelect", "frames 3", "press scGlobalMenuController.ChangeToZoneSelect", "frames 30");
        Tap("scZoneSelectController", "1");
        string shown = Run("frames 30", "show");
        Assert.Equal(scGlobalMenuController.MenuState.LevelSelectScreen, State);
        Assert.Contains("text LevelText: 1 - 11", shown);
    }

    [Fact]
    public void ContinueAfterARestartPlaysTheLastLevelOfTheZoneChosen()
    {
        Run("scene LevelSelect", "frames 3", "press scGlobalMenuController.ChangeToZoneSelect", "frames 30");
        Tap("scZoneSelectController", "1");
        Run("frames 30");
        Tap("scLevelSelectController", "1 - 1");
        Run("frames 90");
        Assert.Equal("LevelTutorialScene", SceneManager.GetActiveScene().name);

        // Restart() stands for a new start of the program, so Continue has to use what was saved
        // about the last level played.
        Restart();
        Run("scene LevelSelect", "frames 3", "touch 500 500", "frames 2", "release", "frames 2",
            "press scGlobalMenuController.ContinueButtonPressed", "frames 90");
        Assert.Equal("LevelTutorialScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void VolumesStepWithinZeroToTenAndTheMusicFollows()
    {
        // A fresh profile starts both volumes at 10, so the first increase leaves them at 10: the
        // top of the range.
        Run("scene LevelSelect", "frames 3", "touch 500 500", "frames 2", "release", "frames 2",
            "press scGlobalMenuController.ChangeToSettings", "press scGlobalMenuController.BGVolumeIncrease",
            "press scGlobalMenuController.SFXVolumeIncrease");
        Assert.Equal(10, Data.BackgroundMusicVolume);
        Assert.Equal(10, Data.SFXVolume);

        // Twelve decreases from 10 would go two steps below zero, and both volumes stop at 0. The
        // single increase after that gives music 1 and effects 0.
        for (int i = 0; i < 12; i++)
        {
            Run("press scGlobalMenuController.BGVolumeDecrease", "press scGlobalMenuController.SFXVolumeDecrease");
        }
        Run("press scGlobalMenuController.BGVolumeIncrease");
        string shown = Run("show");

        Assert.Equal(1, Data.BackgroundMusicVolume);
        Assert.Equal(0, Data.SFXVolume);
        // The trailing newline makes sure the value is exactly 1 and not the start of 10.
        Assert.Contains("text MusicVolume: 1\n", shown);
        Assert.Contains("text EffectsVolume: 0\n", shown);
        Assert.Equal(0.04f, Find<scGlobalMenuController>().m_audioSource.volume, 3);
    }

    [Fact]
    public void ZonesOpenAtTheStarsRequiredAndAreAnnouncedOnce()
    {
        // A new player: zone 1 (save ID 1) is open and never announced.
        Run("scene LevelSelect", "frames 3", "press scGlobalMenuController.ChangeToZoneSelect", "frames 2");
        // PrefabName tells an open zone item from a locked one.
        Assert.Equal("MenuZone", ZoneItem(1).PrefabName);
        Assert.Equal("MenuZoneLocked", ZoneItem(2).PrefabName);
        Assert.Null(Find<scZoneUnlockedPopupController>());

        // One star short of what zone 2 requires: still locked.
        Data.TotalStarsCollected = 9;
        Run("scene LevelSelect", "frames 3", "press scGlobalMenuController.ChangeToZoneSelect", "frames 2");
        Assert.Equal("MenuZoneLocked", ZoneItem(2).PrefabName);
        Assert.Null(Find<scZoneUnlockedPopupController>());

        // Exactly 10 stars opens zone 2 and brings up its popup. The popup gives 25 as the stars
        // for the zone after it.
        Data.TotalStarsCollected = 10;
        string shown = Run("scene LevelSelect", "frames 3", "press scGlobalMenuController.ChangeToZoneSelect", "frames 2", "show");
        Assert.Equal("MenuZone", ZoneItem(2).PrefabName);
        Assert.Contains("text UnlockedZoneNumber: 2", shown);
        Assert.Contains("text StarsForNextZone: 25", shown);

        // Neither coming back to zone select nor loading the scene again shows the popup a second
        // time, so the announcement is remembered in the save data.
        Run("press scGlobalMenuController.ZoneUnlockedContinueButtonPressed", "frames 1",
            "press scGlobalMenuController.BackButtonClicked", "press scGlobalMenuController.ChangeToZoneSelect", "frames 2");
        Assert.Null(Find<scZoneUnlockedPopupController>());
        Run("scene LevelSelect", "frames 3", "press scGlobalMenuController.ChangeToZoneSelect", "frames 2");
        Assert.Null(Find<scZoneUnlockedPopupController>());
    }

    [Fact]
    public void NoLevelIsLoadedWithoutALife()
    {
        Data.TotalLives = 0;
        // The lives ran out just now, so no refill is due during the test.
        Data.SetProfileDateTime(scGameData.LIVES_EMPTY_TIME, DateTime.Now);

        Run("scene LevelSelect", "frames 3", "touch 500 500", "frames 2", "release", "frames 2",
            "press scGlobalMenuController.ContinueButtonPressed", "frames 70");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.Equal("OutOfLives_In", Find<scOutOfLifePopup>().m_popupAnimator.currentState);

        // The popup is switched off here, so the NotNull check at the end shows that the level tap
        // brought one up again.
        Find<scOutOfLifePopup>().gameObject.SetActive(false);
        Run("press scGlobalMenuController.ChangeToZoneSelect", "frames 30");
        Tap("scZoneSelectController", "1");
        Run("frames 30");
        Tap("scLevelSelectController", "1 - 1");
        Run("frames 70");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<scOutOfLifePopup>());
        // A level refused for lack of lives is not recorded as the last level played.
        Assert.Equal(string.Empty, Data.LastLevelPlayed);
    }
}
