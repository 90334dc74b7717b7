/*
 * Checks what scGameData keeps across program starts. Values are changed on Data in memory, and
 * then NextStart loads a separate instance from the save file to see what was written. Some
 * setters write the file by themselves, which the tests show by skipping SaveGameDataToFile. The
 * last test covers scItemKing's item lists and icon paths.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SaveDataTests : GameTest
{
    // The next start of the program loads the save data again from its file.
    static scGameData NextStart() { return scGameData.LoadGameDataFromFile(); }

    [Fact]
    public void ProgressIsKeptInTheFileForTheNextStart()
    {
        Data.SFXVolume = 3;
        Data.TotalTokens = 7;
        Data.TotalLives = 2;
        Data.SetLevelCompleted("Level1_3Scene");
        Data.SetItemUnlocked(scItemKing.Items.Ship5);
        Data.SaveGameDataToFile();

        scGameData next = NextStart();
        Assert.Equal(3, next.SFXVolume);
        Assert.Equal(7, next.TotalTokens);
        Assert.Equal(2, next.TotalLives);
        Assert.True(next.GetLevelCompleted("Level1_3Scene"));
        Assert.True(next.GetItemUnlocked(scItemKing.Items.Ship5));
        // Only the item that was set is unlocked; Ship7 stays locked.
        Assert.False(next.GetItemUnlocked(scItemKing.Items.Ship7));
    }

    [Fact]
    public void FreshProfileHasTheDefaults()
    {
        Assert.Equal(10, Data.SFXVolume);
        Assert.Equal(10, Data.BackgroundMusicVolume);
        // Tokens and boosts start at 1, and quality starts at 2.
        Assert.Equal(1, Data.TotalTokens);
        Assert.Equal(1, Data.TotalBoosts);
        Assert.Equal(2, Data.Quality);
        Assert.Equal(scController.LIFE_START_AMOUNT, Data.TotalLives);
        Assert.False(Data.HasUnlimitedLives);
    }

    [Fact]
    public void AttemptsStopCountingAtTheFirstCompletion()
    {
        // Two attempts are counted, completion stops the count, and the third call adds nothing.
        // The file has 2 with no explicit save, so these calls write the file themselves.
        Data.IncrementNumberOfAttemptsBeforeLevelCompleted("Level1_5Scene");
        Data.IncrementNumberOfAttemptsBeforeLevelCompleted("Level1_5Scene");
        Data.SetLevelCompleted("Level1_5Scene");
        Data.IncrementNumberOfAttemptsBeforeLevelCompleted("Level1_5Scene");
        Assert.Equal(2, NextStart().GetNumberOfAttemptsBeforeLevelCompleted("Level1_5Scene"));
    }

    [Fact]
    public void UnlockWithoutForceSaveStaysOutOfTheFile()
    {
        // Passing false skips the save: the flag holds in memory but is absent from the next load.
        Data.SetLevelUnlocked("Level1_7Scene", false);
        Assert.True(Data.GetLevelUnlocked("Level1_7Scene"));
        Assert.False(NextStart().GetLevelUnlocked("Level1_7Scene"));
    }

    [Fact]
    public void ZoneFlagsAreKeptApart()
    {
        // No explicit save follows, yet the next load sees zone 3, so this setter saves. The
        // notified flag stays separate and false.
        Data.SetZoneUnlocked(3);
        scGameData next = NextStart();
        Assert.True(next.GetZoneUnlocked(3));
        Assert.False(next.GetZoneUnlockedNotified(3));
        Assert.False(next.GetZoneUnlocked(4));
        // The flag set on the loaded instance is seen by a later load, so that setter saves too.
        next.SetZoneUnlockedNotified(3);
        Assert.True(NextStart().GetZoneUnlockedNotified(3));
    }

    [Fact]
    public void DeletingStartsOver()
    {
        Data.TotalTokens = 9;
        Data.SetItemUnlocked(scItemKing.Items.Ship5);
        scGameData.DeleteSaveData();
        scGameData next = NextStart();
        // After the delete, tokens are back to the fresh default of 1.
        Assert.Equal(1, next.TotalTokens);
        Assert.False(next.GetItemUnlocked(scItemKing.Items.Ship5));
    }

    [Fact]
    public void UnlockAllUnlocksEveryShippedZoneLevelAndItem()
    {
        Data.UnlockAll();
        scGameData next = NextStart();
        // Zones are checked on Data in memory, while stars, levels, items and boosts are checked
        // in the reloaded file.
        Assert.All(Data.GetAllZoneData(), zone => Assert.True(zone.ZoneUnlocked));
        Assert.Equal(999, next.TotalStarsCollected);
        Assert.All(scController.m_levelToZoneMapping.Keys, scene => Assert.True(next.GetLevelUnlocked(scene)));
        Assert.True(next.GetItemUnlocked(scItemKing.Items.Trail31));
        Assert.Equal(1000, next.TotalBoosts);
    }

    [Fact]
    public void ItemListsCountDefaultsAsUnlockedAndNeverListDisabledItems()
    {
        List<scItemKing.Items> ships = scItemKing.GetAllItemsOfCategory(CustomisationCategory.Model);
        Assert.Contains(scItemKing.Items.Ship5, ships);
        // Ship20 is a member of the enum but is left out of the category, and None is never
        // listed.
        Assert.DoesNotContain(scItemKing.Items.Ship20, ships);
        Assert.DoesNotContain(scItemKing.Items.None, ships);

        // Unlocking Ship20 still does not list it. Ship1 is listed without being unlocked because
        // it is a default. Sorting by name makes the comparison independent of order.
        Data.SetItemUnlocked(scItemKing.Items.Ship20);
        Data.SetItemUnlocked(scItemKing.Items.Ship7);
        Assert.Equal(new[] { scItemKing.Items.Ship1, scItemKing.Items.Ship7 },
            scItemKing.GetAllUnlockedItemsOfCategory(CustomisationCategory.Model).OrderBy(i => i.ToString()));

        // Paths take the form "Icons/<category>/<name>", with colours under "Material". None maps
        // to "Icons/None".
        Assert.Equal("Icons/Trail/Trail12", scItemKing.GetIconPath(scItemKing.Items.Trail12));
        Assert.Equal("Icons/Material/Color2", scItemKing.GetIconPath(scItemKing.Items.Color2));
        Assert.Equal("Icons/None", scItemKing.GetIconPath(scItemKing.Items.None));
    }
}
