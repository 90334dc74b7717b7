using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level on the level select ring: its name, and whether it shows as unlocked, locked, or as
/// the locked level that can be skipped with an ad.
/// </summary>
public class scLevelMenuItem : scMenuItem
{
    //--How long the chosen level takes to grow in Clicked, about the length of the fade before the level loads
    private const float CLICKED_GROW_TIME = 1f;

    public Text m_levelText;
    public UI_AutoTextFormatter m_levelAutoTextFormatter;

    //--What is shown for each state. A custom unlocked model takes the place of m_unlockedObject
    public GameObject m_unlockedObject;
    public GameObject m_lockedObject;
    public GameObject m_skipLevelObject;

    private GameObject m_customUnlockedModel;

    private bool m_unlocked;
    private bool m_isSkipLevelable;

    private string m_levelName;
    private string m_levelScene;

    /// <summary>
    /// A new level on a reused item starts out not skippable; the level select marks the skippable
    /// one afterwards.
    /// </summary>
    public string LevelDataID
    {
        set { m_isSkipLevelable = false; }
    }

    public string LevelName
    {
        get { return m_levelName; }
        set { m_levelName = value; }
    }

    public string LevelScene
    {
        get { return m_levelScene; }
        set { m_levelScene = value; }
    }

    //--Nothing on the item reads the level's data
    public scJSONLevelData LevelData
    {
        set { }
    }

    //--The shown state follows at once, so an unlock by the skip ad shows without another Setup
    public bool Unlocked
    {
        get { return m_unlocked; }
        set
        {
            m_unlocked = value;
            ShowState();
        }
    }

    public bool IsSkipLevelable
    {
        get { return m_isSkipLevelable; }
        set
        {
            m_isSkipLevelable = value;
            ShowState();
        }
    }

    /// <summary>
    /// The level's own planet, shown while the level is unlocked. The item holds it as a child; a
    /// model it held before is destroyed.
    /// </summary>
    public GameObject CustomUnlockedModel
    {
        set
        {
            if (m_customUnlockedModel != null)
            {
                Destroy(m_customUnlockedModel);
            }

            m_customUnlockedModel = value;

            if (m_customUnlockedModel != null)
            {
                m_customUnlockedModel.transform.SetParent(transform);
                m_customUnlockedModel.transform.localPosition = Vector3.zero;
            }
        }
    }

    public void SetText(string text)
    {
        m_levelText.text = text;
    }

    public void Setup()
    {
        ShowState();
    }

    /// <summary>
    /// The chosen level grows to scaleMultiplier times its size while the screen fades out.
    /// </summary>
    public void Clicked(float scaleMultiplier)
    {
        StartCoroutine(ScaleTo(m_originalScale * scaleMultiplier, CLICKED_GROW_TIME, false));
    }

    private void ShowState()
    {
        m_unlockedObject.SetActive(m_unlocked && m_customUnlockedModel == null);
        if (m_customUnlockedModel != null)
        {
            m_customUnlockedModel.SetActive(m_unlocked);
        }
        m_lockedObject.SetActive(!m_unlocked && !m_isSkipLevelable);
        m_skipLevelObject.SetActive(!m_unlocked && m_isSkipLevelable);
    }
}
