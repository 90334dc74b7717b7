/*
 * Builds a scrolling ring of level items for one zone from a JSON level list, and turns taps on
 * those items into playing a level, unlocking a locked level through a video ad, or scrolling the
 * tapped item to the centre. The zone data must be set before Init, which parses the JSON; Setup
 * then builds the items and hands them to the base scroller. The item list is reversed, so menu
 * index i stands for level (Count - 1 - i); setup and click handling both rely on this mapping.
 * The level picked for skipping is kept in m_targetSkipLevel between the ad request and its
 * completion callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class scLevelSelectController : scMenuController
{
    private scZoneData m_zoneData;
    private scZoneSelectController m_zoneSelectController;
    private JSONArray m_menuItemsFromJson;

    private scLevelMenuItem m_targetSkipLevel;

    public scZoneData ZoneData
    {
        set { m_zoneData = value; }
    }

    public scZoneSelectController ZoneSelectController
    {
        set { m_zoneSelectController = value; }
    }

    public void Setup()
    {
        PreSetupController();
        // Set before SetupController, which moves each ring point this far along its direction
        // from the centre; -13 pulls the points 13 units inward. InfiniteScrollControl also uses
        // it in its wrap bound.
        m_radiusChanger = -13f;

        m_controller = GameObject.FindObjectOfType<scController>();
        if (m_controller == null)
        {
            Debug.LogError("No object has scController attached - there should always be a scController in level select");
        }

        List<scMenuItem> menuItems = LoadJson(m_menuItemsFromJson);
        //--Order is reversed so that linear progression is consistent on UI.
        menuItems.Reverse();
        // Turns the saved level into a reversed menu index; for example, 10 levels with saved
        // level 2 give start index 9 - 2 = 7.
        SetupController(menuItems.ToArray(), (menuItems.Count - 1) - m_controller.getLevel());
    }

    /// <summary>
    /// Ignored while m_clickAllowed is false, which HandleInput sets once a drag moves more than
    /// the touch allowance. The centred item acts only if it is unlocked or skippable; any other
    /// item is scrolled to the centre lock position.
    /// </summary>
    public void UIButtonClicked(scLevelMenuItem levelMenuItem)
    {
        if (!m_clickAllowed)
        {
            return;
        }
        int finalIndex;
        if (MenuItemIsInSelectableSlot(levelMenuItem, out finalIndex))
        {
            if (levelMenuItem.Unlocked || levelMenuItem.IsSkipLevelable)
            {
                ClickedLogic(finalIndex, levelMenuItem);
            }
        }
        else
        {
            MoveIndexToSelectedPosition(finalIndex);
        }
    }

    /// <summary>
    /// With 8 items, selected index 6 maps back to level 7 - 6 = 1. A locked item reaches this
    /// method only when it is skippable, and then it plays an ad instead of loading the level.
    /// </summary>
    private void ClickedLogic(int _selectedIndex, scLevelMenuItem item = null)
    {
        scLevelMenuItem levelMenuItem = item;
        if (levelMenuItem.Unlocked)
        {
            if (scController.GameDataInstance.TotalLives > 0 || scController.BypassLifeSystem)
            {
                scController.setLevel((m_menuItemList.Length - 1) - _selectedIndex);
                if (levelMenuItem != null)
                {
                    Clicked();
                    m_controller.FadeAudioOut(m_globalMenuController.m_audioSource);
                    levelMenuItem.Clicked(3f);
                    m_globalMenuController.PlayLevelToLoadLevelAnimation();
                    // The scene loads inside the coroutine, after the flash animation and the
                    // save, not right away.
                    StartCoroutine(WaitCoroutine(levelMenuItem));
                }
            }
            else
            {
                m_globalMenuController.ShowOutOfLifePopup();
            }
        }
        else
        {
            m_targetSkipLevel = item;
            scFyberImplementation fyberImplementation = FindObjectOfType<scFyberImplementation>();
            // OnAdCompete is passed as the completion callback and reads the item stored just
            // above.
            fyberImplementation.PlayVideoAd(OnAdCompete, "SkipLevelAdLevelSelect");

        }
    }

    /// <summary>
    /// Unlocks the stored item both on screen and in the saved game data. For display name "2 - 3"
    /// and scene S, the analytics event is named "2-3 (S)".
    /// </summary>
    private void OnAdCompete()
    {
        m_targetSkipLevel.IsSkipLevelable = false;
        m_targetSkipLevel.Unlocked = true;

        m_targetSkipLevel.m_levelAutoTextFormatter.RecaculateTextSizeAfterTextChange();

        scController.GameDataInstance.SetLevelUnlocked(m_targetSkipLevel.LevelScene, true);
        scAnalyticsLogger logger = FindObjectOfType<scAnalyticsLogger>();
        if (logger != null)
        {
            string levelNameNoSpaces = m_targetSkipLevel.LevelName.Replace(" ", string.Empty);
            string compoundname = levelNameNoSpaces + " (" + m_targetSkipLevel.LevelScene + ")";
            logger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, compoundname, scAnalyticsLogger.EventLable.LevelSkippedOnLevelSelect, 0);
        }
        Sprite sprite = Resources.Load<Sprite>("Icons/SkipLevel");
        m_globalMenuController.m_awardPrizesPopup.ShowPopup(sprite, null, null, m_targetSkipLevel.LevelName, false, LocalisationSystem.Instance.GetText("LABEL_LEVEL_UNLOCKED"), null);
    }

    /// <summary>
    /// Shows the screen fade first, then records the chosen scene as LastLevelPlayed and saves
    /// before calling LoadScene.
    /// </summary>
    private IEnumerator WaitCoroutine(scLevelMenuItem levelMenuItem)
    {
        scScreenFlash theFlash = FindObjectOfType<scScreenFlash>();
        Animator flashAnimator = theFlash.GetComponent<Animator>();
        m_globalMenuController.m_fadeTurnOffScript.enabled = false;
        flashAnimator.enabled = true;
        flashAnimator.Play("FadeOut");
        yield return new WaitForSeconds(0.99f);
        theFlash.FlashOnAlways();
        scController.GameDataInstance.LastLevelPlayed = levelMenuItem.LevelScene;
        scController.GameDataInstance.SaveGameDataToFile();
        SceneManager.LoadScene(levelMenuItem.LevelScene);
    }

    /// <summary>
    /// Needs ZoneData to be set first; it loads the TextAsset "Levels/&lt;JsonLevelFile&gt;" and
    /// keeps its "Levels" array for Setup.
    /// </summary>
    public override void Init()
    {
        base.Init();
        TextAsset levelJsonFile = (TextAsset)Resources.Load("Levels/" + m_zoneData.JsonLevelFile);
        JSONNode levelJson = JSON.Parse(levelJsonFile.text);
        m_menuItemsFromJson = levelJson["Levels"] as JSONArray;
    }

    /// <summary>
    /// Each JSON entry becomes one pooled menu item plus one level data record, in JSON order; the
    /// level order list is also kept in JSON order, not reversed.
    /// </summary>
    private List<scMenuItem> LoadJson(JSONArray menuItemsFromJson)
    {
        List<scMenuItem> theList = new List<scMenuItem>();
        List<string> levelNames = new List<string>();

        // The loop below registers every level of this zone again through AddLevelData.
        m_controller.ClearLevelData();
        bool wasUnlockedBefore = false;
        for (int i = 0; i < menuItemsFromJson.Count; i++)
        {
            //--ID is the file name
            string fileName = menuItemsFromJson[i]["LevelScene"];
            string songFileName = menuItemsFromJson[i]["BackgroundMusic"];
            string challengeText = m_menuItemsFromJson[i]["Challenge"];

            string CustomLevelModel = m_menuItemsFromJson[i]["UnlockedModel"];

            bool unlocked = scController.GameDataInstance.GetLevelUnlocked(fileName);

            //--The first level in each zone is always unlocked
            if (i == 0)
            {
                unlocked = true;
            }

            //--Check if zone is locked from build
            if (m_zoneData.ZoneLockedFromBuild)
            {
                // This check runs after the first-level rule, so a build-locked zone locks even
                // its first level.
                unlocked = false;
            }

            string poolKey = "MenuLevel";
            // Takes an item from the "MenuLevel" pool. That pool holds 10 items at creation and
            // grows by one for each level past the free ones.
            scLevelMenuItem menuItem = (scLevelMenuItem)m_globalMenuController.GetItemFromPool(poolKey);
            menuItem.PrefabName = poolKey;
            menuItem.LevelDataID = fileName;
            // For example, zone 2's third entry gets the name "2 - 3".
            string displayLevel = m_zoneData.ZoneNumber + " - " + (i + 1);
            menuItem.LevelName = displayLevel;
            menuItem.SetText(displayLevel);
            menuItem.LevelScene = fileName;

            if (!string.IsNullOrEmpty(CustomLevelModel))
            {
                UnityEngine.Object baseSphere = Resources.Load("CustomLevelPlanets/" + CustomLevelModel);
                if (baseSphere != null)
                {
                    GameObject tempSphere = Instantiate(baseSphere) as GameObject;
                    menuItem.CustomUnlockedModel = tempSphere;
                }
                else
                {
                    Debug.LogErrorFormat("Error: Trying to load custom level prefabf or level: {0}, prefab: {1}", displayLevel, CustomLevelModel);
                }
            }
            else
            {
                // Pooled items are reused, so an item without a model name is reset here.
                menuItem.CustomUnlockedModel = null;
            }

            levelNames.Add(fileName);

            scJSONLevelData levelData = new scJSONLevelData();
            levelData.Level = displayLevel;
            levelData.Scene = fileName;
            levelData.BackgroudMusic = songFileName;
            levelData.Challenge = challengeText;
            scController.AddLevelData(fileName, levelData);

            menuItem.LevelData = levelData;
            menuItem.Unlocked = unlocked;
            //--Setup the first locked level as skippable
            if (wasUnlockedBefore && !menuItem.Unlocked)
            {
                menuItem.IsSkipLevelable = true;
            }

            wasUnlockedBefore = menuItem.Unlocked;

            menuItem.Setup();

            theList.Add(menuItem);
        }

        //--Create level order listing for dynamic looking up of levels
        scController.SetLevelOrder(levelNames);

        return theList;
    }

    protected override void BackButtonClickedImplementation()
    {
        // Disabling this component stops Update, so scrolling and input stop while the items
        // shrink.
        enabled = false;
        for (int i = 0; i < m_menuItemList.Length; i++)
        {
            scMenuItem menuItem = m_menuItemList[i];
            menuItem.ShrinkOut();
        }

        StartCoroutine(WaitCoroutine());

    }

    /// <summary>
    /// Switches the menu state first, waits half a second for the shrink, returns the items and
    /// points to their pools, then gives control back to the zone select controller if one was set.
    /// </summary>
    private IEnumerator WaitCoroutine()
    {   
        m_globalMenuController.ChangeMenuState(scGlobalMenuController.MenuState.ZoneSelectScreen);
        yield return new WaitForSeconds(.5f);
        DestroyMenu();

        if (m_zoneSelectController != null)
        {
            m_zoneSelectController.enabled = true;
            m_globalMenuController.ActiveController = m_zoneSelectController;
        }
    }

}
