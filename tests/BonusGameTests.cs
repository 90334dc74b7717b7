using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The bonus game: BonusGame0's pickups unlock a locked item, add a power-up or add lives; the
// end screen shows what was collected and the game returns to the menu.
public class BonusGameTests : GameTest
{
    static GameObject Pickup(string name) { return GameObject.Find(name); }

    // What a pickup offers, by the model it shows (a copy of one of its models).
    static string Shows(GameObject pickup)
    {
        foreach (Transform child in pickup.transform)
            if (child.name.EndsWith("(Clone)")) return child.name.Replace("(Clone)", "");
        return null;
    }

    // Loads BonusGame0 and runs its first frame (the pickups choose what they offer in Start).
    static void StartBonusGame()
    {
        Run("scene BonusGame0", "frames 1");
    }

    [Fact]
    public void ABonusGameUnlocksAnItemAddsAPowerupAndLivesThenReturnsToTheMenu()
    {
        Run("scene LevelSelect", "frames 2", "press scGlobalMenuController.BonusGameWindowButtonClicked");
        Assert.True(Find<scGlobalMenuController>().m_bonusGamePopup.activeSelf);
        Assert.True(Data.GetProfileBool(scGameData.FIRST_TIME_BONUS_SCREEN), "the help shows the first time");
        UnityEngine.Random.InitState(2);
        // The bonus popup's button: a token is spent and BonusGame0 loads after the fade.
        Run("press scGlobalMenuController.BonusGameButtonClicked", "frames 120");
        Assert.Equal("BonusGame0", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Data.TotalTokens);
        Assert.NotEqual("PowerupModel", Shows(Pickup("ItemPickup")));
        int lives = Data.TotalLives, predictors = Data.TotalTrajectoryPredictors, boosts = Data.TotalBoosts, rewinds = Data.TotalRewinds;

        // Up to the plain planet: the item and power-up pickups fly to the ship and are taken.
        Run("frames 30");
        Launch();
        Vector3 itemStart = Pickup("ItemPickup").transform.position;
        Run("frames 5");
        Assert.NotEqual(itemStart, Pickup("ItemPickup").transform.position);
        Run("frames 85");
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);
        Assert.Null(Pickup("ItemPickup"));
        Assert.Null(Pickup("PowerupPickup"));
        scItemKing.Items item = Assert.Single(scEndOfBonusGame.m_itemsCollectedLastGame);
        Assert.True(scGameData.LoadGameDataFromFile().GetItemUnlocked(item), "the item is unlocked in the saved file");
        Assert.Equal(predictors + boosts + rewinds + 1, Data.TotalTrajectoryPredictors + Data.TotalBoosts + Data.TotalRewinds);

        // On to the level-end planet: the lives pickup adds three lives; the end screen shows the tallies.
        AimAt(LevelScenes.EndPlanetPos);
        Launch();
        Run("frames 90");
        Assert.Equal("EndPlanet", Rocket.getAttachedAsteroid().name);
        Assert.Equal(lives + 3, Data.TotalLives);
        string shown = Run("show");
        Assert.Contains("text ItemsCollected: " + scItemKing.GetResourceName(item), shown);
        Assert.Contains("text PowerupsCollected: " + scEndOfBonusGame.m_powerupsCollectedLastGame[0], shown);
        Assert.Contains("text LivesCollected: 1", shown);

        // Then back to the menu; with no token left the button does nothing, and the menu stays uncovered.
        Run("frames 300");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Run("press scGlobalMenuController.BonusGameWindowButtonClicked", "press scGlobalMenuController.BonusGameButtonClicked", "frames 120");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("animator Fade", Run("show"));
        Assert.Equal(0, Data.TotalTokens);
    }

    // With one item left to offer, ten pickups that may offer items: it is offered once, and no item
    // already unlocked, unlocked by default or disabled is ever offered.
    [Fact]
    public void OnlyLockedItemsAreOfferedAndNoneTwice()
    {
        const scItemKing.Items left = scItemKing.Items.Ship5;
        foreach (scItemKing.Items item in Enum.GetValues(typeof(scItemKing.Items)))
            if (item != left && !scItemKing.GetUnlockedByDefault(item) && !scItemKing.GetDisabled(item))
                Data.SetItemUnlocked(item);

        UnityEngine.Random.InitState(3);
        Run("scene BonusGame0");
        GameObject original = Pickup("ItemPickup");
        Vector3 nearShip = Rocket.transform.position + new Vector3(0f, 2.5f, 0f);
        original.transform.position = nearShip;
        for (int i = 0; i < 9; i++) UnityEngine.Object.Instantiate(original);
        Run("frames 1");
        string[] offers = UnityEngine.Object.FindObjectsOfType<scUnlockCollectable>().Where(p => p.name.StartsWith("ItemPickup")).Select(p => Shows(p.gameObject)).ToArray();
        Assert.Equal(10, offers.Length);
        Assert.Equal(1, offers.Count(o => o == "ShipModel"));
        Assert.DoesNotContain(offers, o => o == "TrailModel" || o == "ColorModel");

        // Taken, they give that one item and power-ups.
        Run("frames 60");
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<scUnlockCollectable>(), p => p.name.StartsWith("ItemPickup"));
        Assert.Equal(new[] { left }, scEndOfBonusGame.m_itemsCollectedLastGame);
        Assert.Equal(9, scEndOfBonusGame.m_powerupsCollectedLastGame.Count);
    }

    [Fact]
    public void WithTheLifeSystemBypassedALivesPickupGivesAPowerup()
    {
        scController.BypassLifeSystem = true;
        StartBonusGame();
        GameObject pickup = Pickup("LivesPickup");
        Assert.Equal("PowerupModel", Shows(pickup));
        int lives = Data.TotalLives;
        int powerups = Data.TotalBoosts + Data.TotalRewinds + Data.TotalTrajectoryPredictors;

        Run("frames 40");
        pickup.transform.position = Rocket.transform.position;
        Run("frames 2");
        Assert.Null(Pickup("LivesPickup"));
        Assert.Equal(lives, Data.TotalLives);
        Assert.Equal(0, scEndOfBonusGame.m_numOfLivesCollected);
        Assert.Equal(powerups + 1, Data.TotalBoosts + Data.TotalRewinds + Data.TotalTrajectoryPredictors);
    }

    [Fact]
    public void APickupIsNotTakenInItsFirstHalfSecond()
    {
        StartBonusGame();
        GameObject pickup = Pickup("PowerupPickup");
        Vector3 start = pickup.transform.position;
        int powerups = Data.TotalBoosts + Data.TotalRewinds + Data.TotalTrajectoryPredictors;

        // Touching the ship from its second frame to its 25th: not taken.
        pickup.transform.position = Rocket.transform.position;
        Run("frames 24");
        Assert.NotNull(Pickup("PowerupPickup"));
        Assert.Empty(scEndOfBonusGame.m_powerupsCollectedLastGame);

        // Away, then touching it again after the half second: taken.
        pickup.transform.position = start;
        Run("frames 10");
        pickup.transform.position = Rocket.transform.position;
        Run("frames 2");
        Assert.Null(Pickup("PowerupPickup"));
        Assert.Equal(powerups + 1, Data.TotalBoosts + Data.TotalRewinds + Data.TotalTrajectoryPredictors);
    }

    [Fact]
    public void ARewindPutsAPickupBackWhereItWas()
    {
        // A new player: no level played yet for the pause menu's title.
        StartBonusGame();
        LandOnThePlainPlanet();
        AimAt(LevelScenes.EndPlanetPos);

        // Launched toward the level-end planet, the lives pickup flies to the ship; a rewind from the
        // pause menu before it is taken puts the ship back on the plain planet and the pickup where it was.
        Launch();
        GameObject pickup = Pickup("LivesPickup");
        for (int i = 0; i < 60 && pickup.transform.position == LevelScenes.LivesPickupPos; i++) Run("frames 1");
        Assert.NotEqual(LevelScenes.LivesPickupPos, pickup.transform.position);
        Run("press scCancelLaunch.pauseGame", "frames 30", "press scCancelLaunch.RewindButtonClicked", "frames 60");
        Assert.NotNull(Pickup("LivesPickup"));
        Assert.Equal(LevelScenes.LivesPickupPos, pickup.transform.position);
        Assert.Equal("Planet", Rocket.getAttachedAsteroid().name);
        Assert.Equal(0, scEndOfBonusGame.m_numOfLivesCollected);
    }
}
