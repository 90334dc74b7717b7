using UnityEngine;
using System;
using UnityEngine.Purchasing;

using System.Linq;
using UnityEngine.UI;
using LorriMex.Core;

//IAPs configured in the scene
public class scPurchaser : MonoBehaviour, IStoreListener
{
    // Unity IAP objects 
    private static IStoreController m_StoreController;
    /// <summary>
    /// Static, so a connection made once is shared by every instance and survives new scPurchaser
    /// objects. Start skips initialization when it is already set.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Told when initialization succeeds or fails so it can build its entries.
    /// </summary>
    public scStoreAutomater m_storeAutomater;
    private scUIAudio m_uiAudio;

    //@Hack: this is a bit rubbish but prevents uisounds being played in menu
    //untill we buy somehting! 
    private bool m_okayToPlaySound;

    // Track whether currently awaiting a purchase response
    public static bool m_purchaseInProgress = false;

    //Super hack, might not work on win store
    public static bool m_hasGotInitializedCallback = false;

    /// <summary>
    /// Invoked exactly once per processed purchase, with the unlocked item or with None.
    /// </summary>
    public delegate void CustomisationPurchasedCallBack(scItemKing.Items item);
    private static CustomisationPurchasedCallBack customisationPurchasedCallBack;

    /// <summary>
    /// Generic IDs without the bundle prefix, used only by BuyConsumable, BuyNonConsumable and
    /// BuySubscription.
    /// </summary>
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    // subscription grouping logic
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    /// <summary>
    /// Static initializers combine scController.BUNDLE_ID with a suffix. ProcessPurchase matches
    /// these exact strings ordinally, so each must equal the ID configured in the store.
    /// </summary>
    private static string m_productID3Rewinds = scController.BUNDLE_ID + "3rewinds";
    private static string m_productID3Boosts = scController.BUNDLE_ID + "3boosts";
    private static string m_productID3Predictors = scController.BUNDLE_ID + "3predictors";
    private static string m_productID6Rewinds = scController.BUNDLE_ID + "6rewinds";
    private static string m_productID6Boosts = scController.BUNDLE_ID + "6boosts";
    private static string m_productID6Predictors = scController.BUNDLE_ID + "6predictors";

    private static string m_productIDUnlimitedRewinds = scController.BUNDLE_ID + "unlimitedrewinds";
    private static string m_productIDUnlimitedBoosts = scController.BUNDLE_ID + "unlimitedboosts";
    private static string m_productIDUnlimitedPredictors = scController.BUNDLE_ID + "unlimitedpredcitors";
    private static string m_productIDUnlimitedLives = scController.BUNDLE_ID + "unlimitedlives";

    private static string m_productID3Tokens = scController.BUNDLE_ID  + "3tokens";
    private static string m_productIDNoAds = scController.BUNDLE_ID  + "noads";


    /// <summary>
    /// A later instance finds the static controller already set and reuses that connection.
    /// </summary>
    private void Start()
    {
        // If we havent set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // initialisation
            this.InitializePurchasing();
        }

        //Get audio ref incase we want to play in store
        m_uiAudio = FindObjectOfType<scUIAudio>();
    }

    //--- IAP CODE ---

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //Add all those products
        builder.AddProduct(m_productID3Rewinds, ProductType.Consumable);
        // Consumables can be bought repeatedly. Each purchase adds to a counter in
        // ProcessPurchase.
        builder.AddProduct(m_productID3Boosts, ProductType.Consumable);
        builder.AddProduct(m_productID3Predictors, ProductType.Consumable);
        builder.AddProduct(m_productID6Rewinds, ProductType.Consumable);
        builder.AddProduct(m_productID6Boosts, ProductType.Consumable);
        builder.AddProduct(m_productID6Predictors, ProductType.Consumable);
        builder.AddProduct(m_productID3Tokens, ProductType.Consumable);

        // Non-consumables set a permanent flag in ProcessPurchase, so a restore or repeat delivery
        // only sets it to true again.
        builder.AddProduct(m_productIDUnlimitedRewinds, ProductType.NonConsumable);
        builder.AddProduct(m_productIDUnlimitedBoosts, ProductType.NonConsumable);
        builder.AddProduct(m_productIDUnlimitedPredictors, ProductType.NonConsumable);

        builder.AddProduct(m_productIDNoAds, ProductType.NonConsumable);
        builder.AddProduct(m_productIDUnlimitedLives, ProductType.NonConsumable);

        //Go through the customisation items and add them 
        //as non consumables!
        foreach (scItemKing.Items item in System.Enum.GetValues(typeof(scItemKing.Items)))
        {
            // None is the "no item" value and never a product. It is skipped here and in
            // ProcessPurchase, and is sent to listeners for non-customisation purchases.
            if(item != scItemKing.Items.None)
            {
                //Concatenate the product id and add to non consumable
                string productID = scController.BUNDLE_ID + item.ToString().ToLower();
                // ID is the bundle prefix plus the lower-cased enum name. Renaming an enum member
                // changes its store ID. Example: a member Foo maps to prefix + "foo".
                builder.AddProduct(productID, ProductType.NonConsumable);
            }
        }

        // Continue adding the consumable and non-consumable products
        builder.AddProduct(kProductIDConsumable, ProductType.Consumable);
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);

        // And finish adding the subscription product. Notice this uses store-specific IDs, illustrating
        // if the Product ID was configured differently between Apple and Google stores. Also note that
        // one uses the general kProductIDSubscription handle inside the game - the store-specific IDs 
        // must only be referenced here. 
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs(){
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });
        

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are set together only in OnInitialized. After a failed initialization they
    /// stay null.
    /// </summary>
    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    //----------------------------


    public void BuyConsumable()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDConsumable);
    }


    public void BuyNonConsumable()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDNonConsumable);
    }

    public void BuySubscription()
    {
        // Buy the subscription product using its the general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        // Notice how we use the general product identifier in spite of this ID being mapped to
        // custom store-specific identifiers above.
        BuyProductID(kProductIDSubscription);
    }


    /// <summary>
    /// Expects the full ID, bundle prefix included. An unknown or unavailable product, or no
    /// initialization, only logs and leaves m_purchaseInProgress unchanged.
    /// </summary>
    public void BuyProductID(string productId)
    {
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    // Lets ProcessPurchase play the completion sound. Nothing resets it, so it
                    // stays true afterwards.
                    m_okayToPlaySound = true;
                    // Cleared by ProcessPurchase or OnPurchaseFailed. scMenuItemPurchaser ignores
                    // presses while it is set.
                    m_purchaseInProgress = true;
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
    }


    //Get the localised price to display
    public string GetLocalisedPriceForProduct(string productID)
    {
        // Returns an empty string when not initialized or when the store does not know the ID.
        string priceString = string.Empty;
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productID);

            // If the look up found a product for this device's store ... 
            if (product != null)
            {
                return product.metadata.localizedPriceString;
            }
        }
        return priceString;
    }


    //Restore the purchases
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            //Show the failure message
            scRestoreIAPPopup restoreIAP = FindObjectOfType<scRestoreIAPPopup>();
            // The failure popup is shown only if one exists in the scene.
            if (restoreIAP != null)
                restoreIAP.Show(false);

            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                // Rebuild the store list so entries whose profile flag is now set are left out.
                if(result == true)
                {
                    //Refresh the store so bought IAPs disappear
                    scStoreAutomater storeAutomater = FindObjectOfType<scStoreAutomater>();
                    storeAutomater.Refresh();
                }

                //Display message
                scRestoreIAPPopup restoreIAP = FindObjectOfType<scRestoreIAPPopup>();
                if (restoreIAP != null)
                    restoreIAP.Show(result);
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    

    //  
    // --- IStoreListener
    //

    
    
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");
        // Set on both success and failure. scStoreAutomater reads it to know whether any
        // initialization result has arrived yet.
        m_hasGotInitializedCallback = true;

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;

        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;


        if(m_storeAutomater != null)
        {
            // Passing true makes the store show store titles and prices.
            m_storeAutomater.SetUpStore(m_StoreController, true);
        }
    }

    public IStoreController StoreController()
    {
        return m_StoreController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

        //Set up the store without store data
        if (m_storeAutomater != null)
        {
            // Here m_StoreController is whatever it was before, often null. SetUpStore does not
            // read it when the flag is false.
            m_storeAutomater.SetUpStore(m_StoreController, false);
        }

        // Set after building the store. Entries created here are not rebuilt by
        // scStoreAutomater.Awake, because SetUpStore runs only once until Refresh.
        m_hasGotInitializedCallback = true;
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Every processed purchase clears the flag, including ones delivered by a restore.
        m_purchaseInProgress = false;
        if (m_okayToPlaySound && m_uiAudio != null)
        {
            m_uiAudio.PlayPurchaseComplete();
        }

        // Tracks whether listeners already got a real item, so they are not called a second time
        // with None.
        bool wasCallbackCalled = false;

        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        }
        // Or ... one of the game's products has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID3Rewinds, StringComparison.Ordinal))
        {
            // Matching is ordinal and the first matching branch wins. Only one reward is granted
            // per call.
            scController.GameDataInstance.TotalRewinds = scController.GameDataInstance.TotalRewinds + 3;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID6Rewinds, StringComparison.Ordinal))
        {
            scController.GameDataInstance.TotalRewinds = scController.GameDataInstance.TotalRewinds + 6;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID3Boosts, StringComparison.Ordinal))
        {
            scController.GameDataInstance.TotalBoosts = scController.GameDataInstance.TotalBoosts + 3;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID6Boosts, StringComparison.Ordinal))
        {
            scController.GameDataInstance.TotalBoosts = scController.GameDataInstance.TotalBoosts + 6;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID3Predictors, StringComparison.Ordinal))
        {
            scController.GameDataInstance.TotalTrajectoryPredictors = scController.GameDataInstance.TotalTrajectoryPredictors + 3;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID6Predictors, StringComparison.Ordinal))
        {
            scController.GameDataInstance.TotalTrajectoryPredictors = scController.GameDataInstance.TotalTrajectoryPredictors + 6;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productID3Tokens, StringComparison.Ordinal))
        {
            scController.GameDataInstance.TotalTokens += 3;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productIDUnlimitedBoosts, StringComparison.Ordinal))
        {
            scController.GameDataInstance.UnlimitedBoosts = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productIDUnlimitedRewinds, StringComparison.Ordinal))
        {
            scController.GameDataInstance.UnlimitedRewinds = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productIDUnlimitedPredictors, StringComparison.Ordinal))
        {
            scController.GameDataInstance.UnlimitedPredictors = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productIDNoAds, StringComparison.Ordinal))
        {
            scController.GameDataInstance.HasDisabledAds = true;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, m_productIDUnlimitedLives, StringComparison.Ordinal))
        {
            scController.GameDataInstance.HasUnlimitedLives = true;
        }
        //Else is it a customisation item
        else
        {
            //Go through the customisation items to see
            //if it matches
            foreach (scItemKing.Items item in System.Enum.GetValues(typeof(scItemKing.Items)))
            {
                if (item != scItemKing.Items.None)
                {
                    //Concatenate the product id and compare
                    string productID = scController.BUNDLE_ID + item.ToString().ToLower();
                    // The generated ID is lower-cased, so with an ordinal comparison the store ID
                    // must be lower-case too.
                    if (String.Equals(args.purchasedProduct.definition.id, productID, StringComparison.Ordinal))
                    {
                        scController.GameDataInstance.SetItemUnlocked(item);
                        if(customisationPurchasedCallBack != null)
                        {
                            wasCallbackCalled = true;
                            customisationPurchasedCallBack(item);
                        }
                        // Stop at the first match, because IDs of distinct enum members differ.
                        break;
                    }
                }
            }
        }

        //Always incase none were set!
        if (!wasCallbackCalled)
        {
            // Also reached when no listener was registered at the time an item matched. In that
            // case the call is skipped because the delegate is null.
            if (customisationPurchasedCallBack != null)
                customisationPurchasedCallBack(scItemKing.Items.None);
        }

        //Calc localised product
        scAnalyticsLogger logger = FindObjectsOfType<scAnalyticsLogger>().FirstOrDefault();
        if(logger != null)
        {
            // localizedPrice is a decimal in the store currency. It is converted for the analytics
            // logger, and no currency conversion happens.
            double localisedPrice = System.Convert.ToDouble(args.purchasedProduct.metadata.localizedPrice);
            logger.LogTransaction(args.purchasedProduct.transactionID, localisedPrice);
        }

        //Do a store refresh
        scStoreAutomater storeAutomater = FindObjectOfType<scStoreAutomater>();
        // Rewards above are applied synchronously, so Complete is returned and the store does not
        // deliver this purchase again.
        if(storeAutomater != null)
        {
            storeAutomater.Refresh();
        }

        // Return a flag indicating we have finished handling this purchase
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Allows the sender of this call to be notified when a customisation item has been purchased
    /// </summary>
    /// <param name="cb">Callback to be sent when a customisation item is purchased</param>
    public static void RegisterCustomisationPurchasedCallBack(CustomisationPurchasedCallBack cb)
    {
        // Multicast delegate: registering the same callback twice makes it fire twice, and each
        // unregister removes one copy.
        customisationPurchasedCallBack += cb;
    }

    /// <summary>
    /// Allows to unregister for callback
    /// </summary>
    /// <param name="cb">callback</param>
    public static void UnRegisterCustomisationPurchasedCallBack(CustomisationPurchasedCallBack cb)
    {
        customisationPurchasedCallBack -= cb;
    }

    /// <summary>
    /// Logs the store-specific ID, not the prefixed product ID.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // make stop purchase spinner
        m_purchaseInProgress = false;

        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
