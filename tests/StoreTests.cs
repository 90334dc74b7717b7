/*
 * Opens the store from the main menu and completes or starts purchases through StandInStore. It
 * then checks what the save data was granted and which products are still listed. Product IDs are
 * scController.BUNDLE_ID followed by a suffix.
 */
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

// The store screen of the main menu and the purchases.
public class StoreTests : GameTest
{
    /// <summary>
    /// Titles of every scStoreProduct in the scene, in no set order.
    /// </summary>
    static string[] StoreTitles()
    {
        return UnityEngine.Object.FindObjectsOfType<scStoreProduct>().Select(p => p.m_titleText.text).ToArray();
    }

    static void OpenStore()
    {
        Run("scene LevelSelect", "frames 3", "touch 500 500", "frames 2", "release", "frames 2",
            "press scGlobalMenuController.GameStoreButtonPressed", "frames 1");
    }

    [Fact]
    public void CompletedPurchasesAreGrantedAndOwnedOnesLeaveTheStore()
    {
        OpenStore();
        // A fresh profile sees 12 products.
        Assert.Equal(12, StoreTitles().Length);

        // Each call returns true when the purchase was accepted. The grants are checked after one
        // frame.
        Assert.True(StandInStore.CompletePurchaseForTest(scController.BUNDLE_ID + "3rewinds"));
        Assert.True(StandInStore.CompletePurchaseForTest(scController.BUNDLE_ID + "unlimitedboosts"));
        Assert.True(StandInStore.CompletePurchaseForTest(scController.BUNDLE_ID + "ship5"));
        Run("frames 1");

        // The profile's single starting rewind plus the three bought.
        Assert.Equal(1 + 3, Data.TotalRewinds);
        Assert.True(Data.UnlimitedBoosts);
        Assert.DoesNotContain("Unlimited Boosts", StoreTitles());
        // The count drops by exactly one: the Unlimited Boosts product.
        Assert.Equal(11, StoreTitles().Length);

        // The customisation item is unlocked and its button shows it.
        Assert.True(Data.GetItemUnlocked(scItemKing.Items.Ship5));
        scCustomisationButton ship5 = UnityEngine.Object.FindObjectsOfType<scCustomisationButton>().Single(b => b.Item == scItemKing.Items.Ship5);
        Assert.False(ship5.m_lockedMarker.activeSelf);
    }

    [Fact]
    public void UnpaidOrUnknownPurchasesGrantNothing()
    {
        OpenStore();

        // Starting a purchase without completing it grants nothing and leaves no purchase marked
        // in progress.
        Run("press scMenuItemPurchaser.PurchaseProduct 3 Rewinds");
        Assert.Equal(new[] { scController.BUNDLE_ID + "3rewinds" }, StandInStore.PurchasesInitiated);
        Assert.Equal(1, Data.TotalRewinds);
        Assert.False(scPurchaser.m_purchaseInProgress);

        // The next purchase is not held back by the unpaid one.
        Run("press scMenuItemPurchaser.PurchaseProduct Unlimited Lives");
        Assert.Equal(2, StandInStore.PurchasesInitiated.Count);
        Assert.False(Data.HasUnlimitedLives);

        // The unknown "galaxy" ID never reaches the store, and the count stays at 2.
        Find<scPurchaser>().BuyProductID(scController.BUNDLE_ID + "galaxy");
        Assert.Equal(2, StandInStore.PurchasesInitiated.Count);
        Assert.False(scPurchaser.m_purchaseInProgress);
    }
}
