/*
 * Holds one store entry's UI references, which scStoreAutomater fills with icon, texts, price and
 * product ID after instantiating it.
 */
using UnityEngine;
using UnityEngine.UI;
using LorriMex.Core;

public class scStoreProduct : MonoBehaviour
{
    
    public Text m_titleText;
    public Text m_descriptionText;
    public Text m_contextValueText;
    public Text m_priceText;
    public scMenuItemPurchaser m_menuItemPurchaser;

    public Image m_iconImage;
    public Button m_button;

    public GameObject m_counterObj;

}
