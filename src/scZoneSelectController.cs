using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Zone select screen built on the circular scroller: one item per zone of the save data, in
/// reverse order like the level select, laid out when the menu scene starts (the ring waits off
/// screen until the menu moves to it). A tap on the centre unlocked zone opens that zone's level
/// select, which hands control back here through its back button.
/// </summary>
public class scZoneSelectController : scMenuController
{
    private const string UNLOCKED_ZONE_POOL = "MenuZone";
    private const string LOCKED_ZONE_POOL = "MenuZoneLocked";

    //--The level select this screen opens. It stays disabled in the scene until a zone is opened
    public scLevelSelectController m_levelSelectController;

    private List<scZoneData> m_zones;

    void Start()
    {
        Init();
        Setup();
        m_globalMenuController.ActiveController = this;

        //--Coming back from a level's level select button opens the levels of the zone last chosen
        if (scController.GoToLevelSelectOnLoad)
        {
            m_controller.SetGoToLevelSelectOnLoad(false);
            OpenLevelSelect(GetZoneForMenuIndex(scController.LastSelectedZoneOnMenu), false);
        }
    }

    //--The level select turns this back on when it closes
    void OnEnable()
    {
        m_disabled = false;
    }

    public override void Init()
    {
        base.Init();
        PreSetupController();
        m_zones = scController.GameDataInstance.GetAllZoneData();
    }

    /// <summary>
    /// Takes a locked or unlocked item from the pools for each zone. The zone last chosen starts in
    /// the centre; with none, the list's last item, which after the reverse is the first zone.
    /// </summary>
    public void Setup()
    {
        List<scMenuItem> menuItems = new List<scMenuItem>();
        int startIndex = -1;

        for (int i = 0; i < m_zones.Count; i++)
        {
            scZoneData zone = m_zones[i];

            string pool = ZoneIsUnlocked(zone) ? UNLOCKED_ZONE_POOL : LOCKED_ZONE_POOL;
            scZoneMenuItem menuItem = (scZoneMenuItem)m_globalMenuController.GetItemFromPool(pool);
            menuItem.PrefabName = pool;
            menuItem.ZoneData = zone;

            //--Index it will have once the list is reversed
            if (zone.ZoneNumber - 1 == scController.LastSelectedZoneOnMenu)
            {
                startIndex = (m_zones.Count - 1) - i;
            }

            menuItems.Add(menuItem);
        }

        //--Order is reversed so that linear progression is consistent with the level select
        menuItems.Reverse();

        SetupController(menuItems.ToArray(), startIndex);
    }

    /// <summary>
    /// A zone is open once flagged unlocked, or when the stars collected reach what it requires
    /// and it isn't locked from the build.
    /// </summary>
    public static bool ZoneIsUnlocked(scZoneData zone)
    {
        return zone.ZoneUnlocked ||
               (!zone.ZoneLockedFromBuild && scController.GameDataInstance.TotalStarsCollected >= zone.RequiredStarCount);
    }

    /// <summary>
    /// Taps count only while the zone select is the screen shown and no zone is being opened. A
    /// tap on the centre unlocked zone opens it; a tap on any other zone scrolls it to the centre.
    /// </summary>
    public void UIButtonClicked(scZoneMenuItem zoneMenuItem)
    {
        if (m_disabled || !m_clickAllowed ||
            m_globalMenuController.CurrentMenuState != scGlobalMenuController.MenuState.ZoneSelectScreen)
        {
            return;
        }

        int finalIndex;
        if (MenuItemIsInSelectableSlot(zoneMenuItem, out finalIndex))
        {
            if (ZoneIsUnlocked(zoneMenuItem.ZoneData))
            {
                OpenLevelSelect(zoneMenuItem.ZoneData, true);
            }
        }
        else
        {
            MoveIndexToSelectedPosition(finalIndex);
        }
    }

    /// <summary>
    /// Stops this ring and hands input to the zone's level select. The zone is remembered so that a
    /// level's level select button comes back to it, and as the last zone played, saved with the
    /// level's first save, for Continue.
    /// </summary>
    private void OpenLevelSelect(scZoneData zone, bool playSound)
    {
        Clicked(playSound);
        enabled = false;

        m_controller.SetLastSelectedZoneOnMenu(zone.ZoneNumber - 1);
        scController.GameDataInstance.LastZonePlayed = zone.ZoneSaveID;

        m_levelSelectController.ZoneData = zone;
        m_levelSelectController.ZoneSelectController = this;
        m_levelSelectController.Init();
        m_levelSelectController.Setup();
        m_levelSelectController.enabled = true;

        m_globalMenuController.ActiveController = m_levelSelectController;
        m_globalMenuController.ChangeMenuState(scGlobalMenuController.MenuState.LevelSelectScreen);
    }

    private scZoneData GetZoneForMenuIndex(int zoneIndex)
    {
        for (int i = 0; i < m_zones.Count; i++)
        {
            if (m_zones[i].ZoneNumber - 1 == zoneIndex)
            {
                return m_zones[i];
            }
        }
        return null;
    }

    //--Back from the zone select goes to the main menu
    protected override void BackButtonClickedImplementation()
    {
        m_globalMenuController.ChangeToMenu();
    }
}
