using UnityEngine;
using UnityEngine.Purchasing;

using System.Linq;
using UnityEngine.UI;
using LorriMex.Core;

/// <summary>
/// Helper script to programatically call purchases from a button on the store menu
/// </summary>
public class scMenuItemPurchaser : MonoBehaviour
{
    /// <summary>
    /// ID of product to purchase on store menu press
    /// </summary>
    public string m_productID;

    /// <summary>
    /// Reference to the purchaser singleton
    /// </summary>
    private scPurchaser m_purchaser;

    /// <summary>
    /// Ref to te UI audio helper class
    ///  
    /// </summary>
    private scUIAudio m_audio;

    private void Awake()
    {
        // Either may be null if absent from the scene. PurchaseProduct requires an scPurchaser,
        // while audio is checked before use.
        m_purchaser = FindObjectOfType<scPurchaser>();
        m_audio = FindObjectOfType<scUIAudio>();
    }

    /// <summary>
    /// Function to purchase a product depending on the ID that is set
    /// </summary>
    public void PurchaseProduct()
    {
        //Check to make sure a purchase is'nt in progress
        if(  !scPurchaser.m_purchaseInProgress)
        {
            //Check to make sure we're initalized, and reinitalize just incase also
            if (!m_purchaser.IsInitialized())
            {
                // Initialization is asynchronous, so the BuyProductID call just below only logs a
                // failure on this press. Later presses can succeed.
                m_purchaser.InitializePurchasing();
            }

            // m_productID holds the short ID from the store JSON. The store knows the product by
            // the bundle prefix plus that ID.
            string fullProductID = scController.BUNDLE_ID + m_productID;
            m_purchaser.BuyProductID(fullProductID);

            //Check to stop null reference excpetions
            if(m_audio != null)
            {
                m_audio.PlayButtonClicked();
            }
        }

    }
}
