/*
 * Drives the main menu's customisation screen through host commands and checks the result in three
 * places: the in-memory game data, the save file read back from disk, and the objects of a loaded
 * level. Each test unlocks items in the data first and then opens the screen through OpenScreen.
 * One test follows a chosen ship, trail and colour into a flown level. Another checks that locked
 * picks and the randomise button never save a locked item. The third follows the new-unlock badge
 * from a store purchase until the screen is opened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The ship customisation screen of the main menu.
public class CustomisationTests : GameTest
{
    static void OpenScreen()
    {
        // Three frames pass after LevelSelect loads before the tap at (500, 500). The screen is
        // then opened by pressing the menu's handler directly, with one more frame after it.
        Run("scene LevelSelect", "frames 3", "touch 500 500", "frames 2", "release", "frames 2",
            "press scGlobalMenuController.CustomisationScreenButtonPressed", "frames 1");
    }

    [Fact]
    public void ChosenShipTrailAndColourAreSavedAndFlown()
    {
        // These unlocks come before the screen opens, so the three buttons pressed below are
        // selectable.
        Data.SetItemUnlocked(scItemKing.Items.Ship5);
        Data.SetItemUnlocked(scItemKing.Items.Trail2);
        Data.SetItemUnlocked(scItemKing.Items.Color3);

        OpenScreen();
        Run("press scCustomisationButton.ButtonClicked Ship_5", "press scCustomisationButton.ButtonClicked Trail_2",
            "press scCustomisationButton.ButtonClicked Color_3", "press scGlobalMenuController.CustomisationBackButtonPressed");

        // The values are read back from the save file, so these checks prove the back button wrote
        // them to disk and not just to memory.
        scGameData saved = scGameData.LoadGameDataFromFile();
        Assert.Equal("Ship_5", saved.CurrentShipModel);
        Assert.Equal("Trail_2", saved.CurrentShipTrail);
        Assert.Equal("Color_3", saved.CurrentShipMaterial);

        // Unity names instantiated copies with a "(Clone)" suffix, so the ship and trail objects
        // are matched with it.
        Run("scene LevelTutorialScene", "frames 2");
        scRocket rocket = Find<scRocket>();
        Assert.Equal("Ship_5(Clone)", rocket.m_shipModel.name);
        Assert.Equal("Trail_2(Clone)", rocket.m_trail.name);
        Assert.Equal("Color_3", rocket.m_shipModel.GetComponent<MeshRenderer>().material.name);
    }

    [Fact]
    public void LockedItemsAreNeverSavedAndRandomiseOnlyPicksUnlockedOnes()
    {
        // Ship20 is unlocked in the data but disabled (no resources): it must never be picked.
        Data.SetItemUnlocked(scItemKing.Items.Ship5);
        Data.SetItemUnlocked(scItemKing.Items.Ship20);
        OpenScreen();

        // Ship_7 was never unlocked, so pressing it shows the locked text and leaves Ship_5
        // selected, both in memory and on disk.
        Run("press scCustomisationButton.ButtonClicked Ship_5", "press scCustomisationButton.ButtonClicked Ship_7");
        Assert.Equal("LockedText_In", Find<scGlobalMenuController>().m_customisationLockedTextAnimator.currentState);
        Assert.True(scCustomisationButton.m_lockedTextPreviouslyEnable);
        Assert.Equal("Ship_5", Data.CurrentShipModel);
        Assert.Equal("Ship_5", scGameData.LoadGameDataFromFile().CurrentShipModel);

        // Seed 5 makes the forty presses repeatable. Only the default trail and colour are
        // unlocked here, so every roll keeps Trail_1 and Color_1.
        Random.InitState(5);
        var models = new System.Collections.Generic.HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            Run("press scGlobalMenuController.RandomiseButtonClicked");
            models.Add(Data.CurrentShipModel);
            Assert.Equal("Trail_1", Data.CurrentShipTrail);
            Assert.Equal("Color_1", Data.CurrentShipMaterial);
        }
        // The set has no order, so it is sorted before it is compared.
        Assert.Equal(new[] { "Ship_1", "Ship_5" }, models.OrderBy(m => m).ToArray());

        // A locked preview is dropped on the way back: the saved ship stays the selection.
        Run("press scCustomisationButton.ButtonClicked Ship_7", "press scGlobalMenuController.CustomisationBackButtonPressed");
        Assert.NotEqual("Ship_7", Data.CurrentShipModel);
        Assert.Equal(Data.CurrentShipModel, scPlayerCustomisationStorer.m_selectedShipModel);
    }

    [Fact]
    public void BadgeRaisedByAnUnlockIsClearedByOpeningTheScreen()
    {
        // The badge starts hidden and is checked on the same menu object before and after the
        // purchase.
        Run("scene LevelSelect", "frames 3");
        scGlobalMenuController menu = Find<scGlobalMenuController>();
        Assert.False(menu.m_newCustomisationsUnlocked.activeSelf);

        // The purchase raises the badge only after the store's back button is pressed.
        UnityEngine.Purchasing.StandInStore.CompletePurchaseForTest(scController.BUNDLE_ID + "trail12");
        Run("press scGlobalMenuController.GameStoreBackButtonPressed");
        Assert.True(menu.m_newCustomisationsUnlocked.activeSelf);

        Run("press scGlobalMenuController.CustomisationScreenButtonPressed", "press scGlobalMenuController.CustomisationBackButtonPressed");
        Assert.False(Data.NewUnlocks);
        Assert.False(menu.m_newCustomisationsUnlocked.activeSelf);
    }
}
