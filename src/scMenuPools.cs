using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of pre-made menu items, keyed by prefab name, and of menu points. Items are taken from the
/// front of a list and appended on return.
/// </summary>
public class scMenuPools
{
    //--The baking dictionary that maintains pools of specifc scMenuItems so they can be reuses rather than read allocated
    //--Usage: GetSomeThing out of pool, AddSomeThing to pool, between levels
    private Dictionary<string, List<scMenuItem>> m_poolTable = new Dictionary<string, List<scMenuItem>>();

    //--The pool of menu points in Zero Space - used to as location refs for menu items and the points they align up with
    //--Usage: Only used in GlobalMenuController for creating additional scMenuBoxes, further overloads for instantiating more points are avalaible in their as well
    private List<scMenuPoint> m_menuPointPool = new List<scMenuPoint>();

    //--Create the object pools
    //--We want to keep the gameplay running as smooth as possible, pre allocating objects and reusing them is the motivation here. 
    //--The length of the lists was balanced based on fastest startup time given the practical length in the game
    public scMenuPools()
    {
        //--Load points
        for (int i = 0; i < 30; i++)
        {
            GameObject go = Object.Instantiate(Resources.Load("MenuPoint")) as GameObject;
            scMenuPoint point = go.GetComponent<scMenuPoint>();
            go.SetActive(false);
            m_menuPointPool.Add(point);
        }

        //--Load Items 
        //--Level Menu Items
        List<scMenuItem> levelMenuItems = new List<scMenuItem>();
        GameObject levelPrefab = Resources.Load("MenuLevel") as GameObject;
        for (int i = 0; i < 10; i++)
        {
            GameObject go = Object.Instantiate(levelPrefab);
            scLevelMenuItem item = go.GetComponentInChildren<scLevelMenuItem>();
            item.Init();
            item.Deactivate();
            levelMenuItems.Add(item);
        }
        m_poolTable.Add("MenuLevel", levelMenuItems);

        //--ZoneMenuItem
        List<scMenuItem> zoneMenuItems = new List<scMenuItem>();
        GameObject ZonePrefab = Resources.Load("MenuZoneU") as GameObject;
        for (int i = 0; i < 9; i++)
        {
            GameObject go = Object.Instantiate(ZonePrefab);
            scZoneMenuItem item = go.GetComponentInChildren<scZoneMenuItem>();
            item.Init();
            item.Deactivate();
            zoneMenuItems.Add(item);
        }
        // The "MenuZoneU" prefab is stored under the key "MenuZone"; callers must use the key, not
        // the prefab name.
        m_poolTable.Add("MenuZone", zoneMenuItems);

        //--ZoneMenuItem
        List<scMenuItem> lockedZoneMenuItems = new List<scMenuItem>();
        GameObject ZoneLockedPrefab = Resources.Load("MenuZoneLocked") as GameObject;
        for (int i = 0; i < 9; i++)
        {
            GameObject go = Object.Instantiate(ZoneLockedPrefab);
            scZoneMenuItem item = go.GetComponentInChildren<scZoneMenuItem>();
            item.Init();
            item.Deactivate();
            lockedZoneMenuItems.Add(item);
        }
        m_poolTable.Add("MenuZoneLocked", lockedZoneMenuItems);
    }

    /// <summary>
    /// Remove an element from the pool, active and return
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public scMenuItem GetItemFromPool(string key)
    {
        List<scMenuItem> itemList;
        m_poolTable.TryGetValue(key, out itemList);

        if (itemList != null)
        {
            if (itemList.Count > 0)
            {
                scMenuItem activeMenuItem = itemList[0];
                itemList.Remove(activeMenuItem);
                activeMenuItem.Activate();
                m_poolTable[key] = itemList;
                return activeMenuItem;
            }
            else
            {
                // An empty pool grows by one item from its prefab; the "MenuZone" key holds
                // "MenuZoneU" items.
                GameObject go = Object.Instantiate(Resources.Load(key == "MenuZone" ? "MenuZoneU" : key)) as GameObject;
                scMenuItem newMenuItem = go.GetComponentInChildren<scMenuItem>();
                newMenuItem.Init();
                newMenuItem.Activate();
                return newMenuItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Add an element back to the pool, de-activate and add
    /// </summary>
    /// <param name="menuItem"></param>
    /// <param name="key"></param>
    public void AddToPool(scMenuItem menuItem, string key)
    {
        List<scMenuItem> itemList;
        m_poolTable.TryGetValue(key, out itemList);
        if (itemList != null)
        {
            menuItem.Deactivate();
            itemList.Add(menuItem);
            m_poolTable[key] = itemList;
        }
    }

    public scMenuPoint GetMenuPointFromPool()
    {
        if (m_menuPointPool.Count > 0)
        {
            scMenuPoint point = m_menuPointPool[0];
            m_menuPointPool.Remove(point);
            point.gameObject.SetActive(true);
            return point;
        }
        else
        {
            Debug.LogError("Trying to get element Menu Point Out of pool but pool empty");
        }
        return null;
    }

    public void AddMenuPointToPool(scMenuPoint point)
    {
        point.gameObject.SetActive(false);
        m_menuPointPool.Add(point);
    }
}
