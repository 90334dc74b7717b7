using UnityEngine;
using UnityEngine.UI;

public class UI_FontChanger : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        Text text = GetComponent<Text>();

        if (text != null)
        {
            // Instance loads the table on first use, which sets the language and font read below.
            _ = LocalisationSystem.Instance;

            // Only non-default languages switch font, and only when LanguageData gave a font for
            // them.
            if(LocalisationSystem.m_currentLanguage != LocalisationSystem.m_defaultLanguage && LocalisationSystem.m_font != null)
            {
                text.font = LocalisationSystem.m_font;
            }
        }
    }
}
