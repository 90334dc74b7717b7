using UnityEngine;
using UnityEngine.UI;

public class UI_LocalisationText : MonoBehaviour
{
    public string m_localisationID;

    // Use this for initialization
    void Awake()
    {
        Text text = GetComponent<Text>();

        if (text != null)
        {
            // Instance loads the table on first use, which also sets m_currentLanguage and m_font
            // before the font check below, with or without an ID.
            LocalisationSystem localisation = LocalisationSystem.Instance;

            if (!string.IsNullOrEmpty(m_localisationID))
            {
                text.text = localisation.GetText(m_localisationID);
            }

            // The font is swapped even without an ID, so fixed text still matches the language's
            // font.
            if(LocalisationSystem.m_currentLanguage != LocalisationSystem.m_defaultLanguage && LocalisationSystem.m_font != null)
            {
                text.font = LocalisationSystem.m_font;
            }
        }
        else
        {
            Debug.Log("ERROR: UI_LocalisationText attached to component that doesn't have text component [CLICK ME]", gameObject);
        }
    }
}
