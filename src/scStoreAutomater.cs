using UnityEngine;
using System;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using LorriMex.Core;

/// <summary>
/// Builds one entry per element of the "Products" array in m_mainTabJson, under m_mainTabParent.
/// </summary>
public class scStoreAutomater: MonoBehaviour
{
    public scPurchaser m_purchaser;

    public GameObject m_storeItemPrefab;
    public GameObject m_mainTabParent;
    public TextAsset m_mainTabJson;

    private Vector3 m_fullScaleVector = new Vector3(1f, 1f, 1f);

    private bool m_hasSetup = false;
    /// <summary>
    /// Static, so all instances share one list. SetUpStore clears it without destroying objects,
    /// and only Refresh destroys entries.
    /// </summary>
    static List<GameObject> m_allStoreProducts = new List<GameObject>();

    /// <summary>
    /// Build right away only if an initialization result has already arrived. Otherwise
    /// OnInitialized or OnInitializeFailed triggers the build.
    /// </summary>
    void Awake()
    {
        if(m_purchaser != null)
        {
            if(scPurchaser.m_hasGotInitializedCallback)
            {
                if(m_purchaser.IsInitialized())
                {
                    SetUpStore(m_purchaser.StoreController(), true);
                }
                else
                {
                    SetUpStore(m_purchaser.StoreController(), false);
                }
            }
        }
    }

    /// <summary>
    /// Set up the store depending on whether purchasing is initialized
    /// </summary>
    public void SetupStoreOnClick()
    {
        if (m_purchaser.IsInitialized())
        {
            SetUpStore(m_purchaser.StoreController(), true);
        }
        else
        {
            SetUpStore(m_purchaser.StoreController(), false);
        }
    }

    /// <summary>
    /// Runs once until Refresh resets m_hasSetup. When succesfullyInitalized is false,
    /// storeController is never read and may be null.
    /// </summary>
    public void SetUpStore(UnityEngine.Purchasing.IStoreController storeController, bool succesfullyInitalized = true)
    {
        //Make sure we dont setup more than once
        if (!m_hasSetup)
        {
            // Clears references only. Objects created earlier stay in the scene.
            m_allStoreProducts.Clear();

            //Get our Json available IAPS
            var item = JSON.Parse(m_mainTabJson.text);
            // Each product needs ProductID, Title, Description, ProfileKey, ProfileTable,
            // ContextValue and Icon. Without a "Products" array, allProductsArray is null.
            JSONArray allProductsArray = item["Products"] as JSONArray;

            for(int w = 0; w < allProductsArray.Count; w ++)
            {
                //All difningin datas that must be from the JSON
                string productID = (string)allProductsArray[w]["ProductID"];

                //We dont want to display some items for var reasons, just set
                //this to true if we dont want to instantiate this item
                bool skipProduct = false;


                //Go through the avilable info 
                //We need to use the prefab buy ID to get unlocalised name, 
                //we must have success initialized for this. 
                string phsicalPrice = "N/A";
                string localisedProdName = "N/A";
                string localisedDescription = "N/A";

                if (succesfullyInitalized)
                {
                    //Lets access our product from the store
                    Product product = null;
                    // The JSON holds the short ID, and the store knows the product by the
                    // bundle-prefixed ID.
                    product = storeController.products.WithID(scController.BUNDLE_ID + productID);

                    //Get Page Key
                    string profileKey = (string)allProductsArray[w]["ProfileKey"];
                    // If a profile key is set and its stored bool is true, the item counts as
                    // owned and is left out.
                    string profileTable = (string)allProductsArray[w]["ProfileTable"];

                    //Show it if there is no profile key, or there is and we dont already have the item
                    if(string.IsNullOrEmpty(profileKey) || 
                        ( !string.IsNullOrEmpty(profileKey)  && !scController.GameDataInstance.GetProfileBool(profileKey, profileTable)))
                    {
                        // A product the store does not return keeps the "N/A" title, description
                        // and price.
                        if (product != null)
                        {
                            localisedProdName = LocalisationSystem.Instance.GetText((string)allProductsArray[w]["Title"]);
                            localisedDescription = LocalisationSystem.Instance.GetText((string)allProductsArray[w]["Description"]);
                            phsicalPrice = product.metadata.localizedPriceString;
                        }
                    }
                    else
                    {
                        skipProduct = true;
                    }
                }
                else
                {
                    localisedProdName = LocalisationSystem.Instance.GetText((string)allProductsArray[w]["Title"]);
                    localisedDescription = LocalisationSystem.Instance.GetText((string)allProductsArray[w]["Description"]);
                    // Without store data, texts come from localisation and the price is left
                    // empty.
                    phsicalPrice = string.Empty;
                }

                if(!skipProduct)
                {
                    //Get Context value counter 
                    string contextValue = (string)allProductsArray[w]["ContextValue"];

                    //Resources.load output ends in an error if resource 
                    //is not present, prob a performance hit clean up!
                    string iconName = (string)allProductsArray[w]["Icon"];
                    // Icon is a Resources path. A missing sprite leaves the image null.
                    Sprite iconImage = Resources.Load<Sprite>(iconName);

                    GameObject productPrefabToInstantiate = GameObject.Instantiate<GameObject>(m_storeItemPrefab);

                    scStoreProduct productToSetup = productPrefabToInstantiate.GetComponent<scStoreProduct>();
                    productToSetup.m_iconImage.sprite = iconImage;
                    productToSetup.m_menuItemPurchaser.m_productID = productID;

                    //Fill out the context value
                    if (productToSetup.m_contextValueText != null)
                        productToSetup.m_contextValueText.text = contextValue;

                    // An empty context value hides the counter object.
                    if (string.IsNullOrEmpty(contextValue))
                        productToSetup.m_counterObj.SetActive(false);

                    productToSetup.m_descriptionText.text = localisedDescription;
                    
                    //Strip the app name from the title on Android
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        // Store titles on Android carry the app name in parentheses.
                        localisedProdName = GetProductNameWithoutPackageName(localisedProdName);
                    }


                    productToSetup.m_titleText.text = localisedProdName;
                    productToSetup.m_priceText.text = phsicalPrice;

                    productPrefabToInstantiate.transform.position = m_mainTabParent.transform.position;
                    productPrefabToInstantiate.transform.SetParent(m_mainTabParent.transform);
                    // SetParent keeps world scale, so local scale is reset to 1 afterwards.
                    productPrefabToInstantiate.transform.localScale = m_fullScaleVector;

                    m_allStoreProducts.Add(productPrefabToInstantiate);
                }
            }
            m_hasSetup = true;
        }
    }

    /// <summary>
    /// Remove the app name the store appends to the product title
    /// </summary>
    public static string GetProductNameWithoutPackageName(string productName)
    {
        string fullTitle = productName;

        if (!string.IsNullOrEmpty(fullTitle))
        {
            //Cut off the trailing app name
            if (fullTitle.EndsWith("(Gravity Galaxy)"))
            {
                // 16 is the length of the suffix tested above, parentheses included. Any space
                // before it is kept.
                fullTitle = fullTitle.Remove(fullTitle.Length - 16);
            }
        }
        return fullTitle;
    }


    /// <summary>
    /// Destroys all entries and allows setup again. It rebuilds only once an initialization result
    /// exists; otherwise the next result triggers the build.
    /// </summary>
    public void Refresh()
    {
        for(int w = 0; w < m_allStoreProducts.Count; w ++)
        {
            GameObject.Destroy(m_allStoreProducts[w]);
        }
        m_allStoreProducts.Clear();
        m_hasSetup = false;

        if(m_purchaser != null)
        {
            if(scPurchaser.m_hasGotInitializedCallback)
            {
                SetupStoreOnClick();
            }
        }
    }
}
