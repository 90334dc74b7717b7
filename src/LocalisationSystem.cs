/*
 * Loads a CSV table of localised strings from the Resources text asset Localisation/Localisations
 * the first time Instance is read. It keeps one column in a key-to-text dictionary, chosen by
 * matching the header row against the device's system language. Rows are split by a quote-aware
 * parser, and GetText serves lookups with fallback strings. When the device language is not the
 * default, a JSON resource supplies a font and a right-to-left flag into static fields that UI
 * components read after touching Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalisationSystem
{
    private Dictionary<string, string> m_localisationLookup = new Dictionary<string, string>();

    private static LocalisationSystem m_localisationSystem;

    /// <summary>
    /// Characters trimmed from both ends of every parsed field, so quotes wrapping a field are
    /// dropped while quotes inside it stay.
    /// </summary>
    private char[] removeList = new char[1] { '"' };

    public static int m_testMode;
    public static SystemLanguage m_defaultLanguage = SystemLanguage.English;
    /// <summary>
    /// Set from the device language only inside LoadData, so it holds a value only after Instance
    /// has been read once.
    /// </summary>
    public static SystemLanguage m_currentLanguage;

    public static Font m_font;
    /// <summary>
    /// Stays false, and m_font stays null, unless a non-default language finds a matching entry in
    /// the language data.
    /// </summary>
    public static bool m_RightToLeft;

    public static LocalisationSystem Instance
    {
        get
        {
            if(m_localisationSystem == null)
            {
                m_localisationSystem = new LocalisationSystem();
            }

            return m_localisationSystem;
        }
    }

    public LocalisationSystem()
    {
        LoadData();
    }

    private void LoadData()
    {
        // The asset must exist under this path, as its text is read directly.
        TextAsset textAsset = (TextAsset)Resources.Load("Localisation/Localisations");

        string csvDownload = textAsset.text;

        // Windows line endings are reduced to '\n' first, so no row keeps a trailing '\r'.
        string[] dataset = csvDownload.Replace("\r\n", "\n").Split("\n"[0]);

        // This is the header row; its names are compared in lower case with the language name, and
        // it is never read as a key row.
        string[] csvOrder = dataset[0].Trim().Split(',');

        // Column 1 stays in use when no header matches.
        int collumn = 1;
        m_currentLanguage = Application.systemLanguage;

        string lang = m_currentLanguage.ToString().ToLower();

        bool foundLang = false;

        for (int i = 0; i < csvOrder.Length; i++)
        {
            string ln = csvOrder[i].ToLower();

            if (ln.Equals(lang))
            {
                collumn = i;
                foundLang = true;
                break;
            }
        }

        if (!foundLang)
        {
            Debug.LogErrorFormat("Error: No localisation language found for langauge {0}. Defaulting to English", lang);
        }

        for (int i = 1; i < dataset.Length; i++)
        {
            List<string> lineData = ParseLineData(dataset[i]);

            // Rows with one field or none, such as blank lines, are skipped.
            if (lineData.Count > 1)
            {
                string key = lineData[0];
                // A row with fewer fields than the language column has no translation for it.
                string value = collumn < lineData.Count ? lineData[collumn] : null;

                if (string.IsNullOrEmpty(value))
                {
                    value = "MISSING_LOCALISATION";
                }

                // On a duplicate key the first row wins and later ones are only logged.
                if (!m_localisationLookup.ContainsKey(key))
                {
                    m_localisationLookup.Add(key, value);
                }
                else
                {
                    Debug.LogErrorFormat("ERROR: Multiple key {0} was loaded into localisation system. Each localisation Key must be unique!", key);
                }
            }
        }

        if (m_currentLanguage != m_defaultLanguage)
        {
            LoadLanguageData();
        }
    }

    private void LoadLanguageData()
    {
        TextAsset textAsset = (TextAsset)Resources.Load("Localisation/LanguageData");

        SimpleJSON.JSONNode languageData = SimpleJSON.JSON.Parse(textAsset.text);
        SimpleJSON.JSONArray languageArray = languageData["Languages"] as SimpleJSON.JSONArray;
        for (int i = 0; i < languageArray.Count; i++)
        {
            string languageName = languageArray[i]["Name"];
            string lang = m_currentLanguage.ToString().ToLower();
            // There is no break, so if several entries match, the last one sets the font and flag;
            // RightToLeft must read true or false for bool.Parse to succeed.
            if (languageName.ToLower().Equals(lang))
            {
                m_font = (Font)Resources.Load(languageArray[i]["FontResourcePath"]);
                m_RightToLeft = bool.Parse(languageArray[i]["RightToLeft"]);
            }
        }
    }

    private List<string> ParseLineData(string input)
    {
        //handles commas inside strings where they are encapsulated in quotes!
        List<string> completeStrings = new List<string>();

        int startIndex = 0;
        bool insideQuotes = false;

        for (int i = 0; i < input.Length; i++)
        {
            if (input[i] == '"')
            {
                // Each quote toggles the state. For a,"b,c" the comma after a splits, the comma
                // inside the quotes does not, and the fields come out as a and b,c.
                insideQuotes = !insideQuotes;
            }
            bool endOfString = i == input.Length - 1;

            if (input[i] == ',' && !insideQuotes)
            {

                completeStrings.Add(input.Substring(startIndex, i - startIndex).Trim(removeList));
                startIndex = i + 1;

            }
            if (endOfString)
            {
                // The last field takes the same quote Trim; after a final comma it is empty.
                completeStrings.Add(input.Substring(startIndex).Trim(removeList));
            }
        }

        // An empty line yields an empty list.
        return completeStrings;
    }

    public string GetText(string localisationID)
    {
        // Returned both for an unknown ID, which is also logged, and for a stored null or empty
        // value.
        string returnValue = "NO TEXT FOUND";

        string value;

        if (!m_localisationLookup.TryGetValue(localisationID, out value))
        {
            Debug.LogErrorFormat("ERROR: Tried to get value for non existant localisation ID {0}", localisationID);
        }

        if (!string.IsNullOrEmpty(value))
        {
            returnValue = value;
        }

        return returnValue;
    }
}
