using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the customisation screen: one scCustomisationButton per listed (not disabled) item of
/// each category, under that category's parent, with its icon and whether it is unlocked.
/// </summary>
public class scCustomisationMenuAutomater : MonoBehaviour
{
    /// <summary>
    /// A prefab holding an scCustomisationButton.
    /// </summary>
    public GameObject m_buttonPrefab;
    public Transform m_modelButtonParent;
    public Transform m_trailButtonParent;
    public Transform m_materialButtonParent;

    private List<scCustomisationButton> m_buttons = new List<scCustomisationButton>();

    void Start()
    {
        BuildCategory(CustomisationCategory.Model, m_modelButtonParent);
        BuildCategory(CustomisationCategory.Trail, m_trailButtonParent);
        BuildCategory(CustomisationCategory.Material, m_materialButtonParent);

        scPurchaser.RegisterCustomisationPurchasedCallBack(ItemPurchased);
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        scPurchaser.UnRegisterCustomisationPurchasedCallBack(ItemPurchased);
    }

    private void BuildCategory(CustomisationCategory category, Transform parent)
    {
        foreach (scItemKing.Items item in scItemKing.GetAllItemsOfCategory(category))
        {
            GameObject buttonObject = GameObject.Instantiate<GameObject>(m_buttonPrefab);
            buttonObject.transform.SetParent(parent);

            scCustomisationButton button = buttonObject.GetComponent<scCustomisationButton>();
            button.Setup(item, category, IsUnlocked(item));

            m_buttons.Add(button);
        }
    }

    /// <summary>
    /// Re-reads which items are unlocked and which are selected.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            scCustomisationButton button = m_buttons[i];
            button.SetUnlocked(IsUnlocked(button.Item));
        }

        scCustomisationButton.buttonClickedCallBack(false);
    }

    private bool IsUnlocked(scItemKing.Items item)
    {
        return scController.GameDataInstance.GetItemUnlocked(item) || scItemKing.GetUnlockedByDefault(item);
    }

    /// <summary>
    /// A bought customisation item raises the menu's "new unlocks" badge and shows unlocked here.
    /// The purchaser calls back with None for every other product.
    /// </summary>
    private void ItemPurchased(scItemKing.Items item)
    {
        if (item != scItemKing.Items.None)
        {
            scController.GameDataInstance.NewUnlocks = true;
            Refresh();
        }
    }
}
