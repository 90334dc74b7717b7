using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One item on the customisation screen, built by scCustomisationMenuAutomater. A tap on an
/// unlocked item selects and saves it; a tap on a locked one previews it without saving and shows
/// the menu's locked text.
/// </summary>
public class scCustomisationButton : MonoBehaviour
{
    /// <summary>
    /// Whether the menu's locked text is showing; the menu hides it again when this is set.
    /// </summary>
    public static bool m_lockedTextPreviouslyEnable = false;

    /// <summary>
    /// The active buttons, refreshed together by buttonClickedCallBack.
    /// </summary>
    private static List<scCustomisationButton> m_activeButtons = new List<scCustomisationButton>();

    public Image m_icon;
    /// <summary>
    /// Shows the item's resource name.
    /// </summary>
    public Text m_label;
    public GameObject m_selectedMarker;
    public GameObject m_lockedMarker;

    private scItemKing.Items m_item;
    private CustomisationCategory m_category;
    private string m_resourceName;
    private bool m_unlocked;

    public scItemKing.Items Item
    {
        get
        {
            return m_item;
        }
    }

    void OnEnable()
    {
        m_activeButtons.Add(this);
        RefreshSelected();
    }

    void OnDisable()
    {
        m_activeButtons.Remove(this);
    }

    void OnDestroy()
    {
        m_activeButtons.Remove(this);
    }

    public void Setup(scItemKing.Items item, CustomisationCategory category, bool unlocked)
    {
        m_item = item;
        m_category = category;
        m_resourceName = scItemKing.GetResourceName(item);
        m_icon.sprite = Resources.Load<Sprite>(scItemKing.GetIconPath(item));
        m_label.text = m_resourceName;

        SetUnlocked(unlocked);
        RefreshSelected();
    }

    public void SetUnlocked(bool unlocked)
    {
        m_unlocked = unlocked;
        m_lockedMarker.SetActive(!unlocked);
    }

    /// <summary>
    /// The button's UI OnClick.
    /// </summary>
    public void ButtonClicked()
    {
        FindObjectOfType<scUIAudio>().PlayButtonClicked();

        Animator lockedTextAnimator = FindObjectOfType<scGlobalMenuController>().m_customisationLockedTextAnimator;

        switch (m_category)
        {
            case CustomisationCategory.Model:
                scPlayerCustomisationStorer.m_selectedShipModel = m_resourceName;
                if (m_unlocked)
                {
                    scPlayerCustomisationStorer.m_lastUnlockedSelectedShipModel = m_resourceName;
                }
                break;
            case CustomisationCategory.Trail:
                scPlayerCustomisationStorer.m_selectedShipTrail = m_resourceName;
                if (m_unlocked)
                {
                    scPlayerCustomisationStorer.m_lastUnlockedselectedShipTrail = m_resourceName;
                }
                break;
            case CustomisationCategory.Material:
                scPlayerCustomisationStorer.m_selectedShipMaterial = m_resourceName;
                if (m_unlocked)
                {
                    scPlayerCustomisationStorer.m_lastUnlockedselectedShipMaterial = m_resourceName;
                }
                break;
        }

        if (m_unlocked)
        {
            if (m_lockedTextPreviouslyEnable)
            {
                lockedTextAnimator.CrossFade("LockedText_Out", 0);
                m_lockedTextPreviouslyEnable = false;
            }
        }
        else
        {
            lockedTextAnimator.CrossFade("LockedText_In", 0);
            m_lockedTextPreviouslyEnable = true;
        }

        scPlayerCustomisationStorer.CustomisationEdited(m_unlocked);

        buttonClickedCallBack(m_unlocked);
    }

    /// <summary>
    /// Shows as selected the buttons whose items are the current selection. The flag says whether
    /// the selection was saved; the refresh is the same either way.
    /// </summary>
    public static void buttonClickedCallBack(bool selectionSaved)
    {
        for (int i = 0; i < m_activeButtons.Count; ++i)
        {
            m_activeButtons[i].RefreshSelected();
        }
    }

    private void RefreshSelected()
    {
        string selected = null;

        switch (m_category)
        {
            case CustomisationCategory.Model:
                selected = scPlayerCustomisationStorer.m_selectedShipModel;
                break;
            case CustomisationCategory.Trail:
                selected = scPlayerCustomisationStorer.m_selectedShipTrail;
                break;
            case CustomisationCategory.Material:
                selected = scPlayerCustomisationStorer.m_selectedShipMaterial;
                break;
        }

        m_selectedMarker.SetActive(m_resourceName != null && m_resourceName == selected);
    }
}
