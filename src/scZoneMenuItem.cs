using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One zone on the zone select ring, showing the zone's number. The locked and unlocked looks are
/// separate prefabs (MenuZoneLocked, MenuZoneU) holding this same component.
/// </summary>
public class scZoneMenuItem : scMenuItem
{
    public Text m_zoneNumberText;

    private scZoneData m_zoneData;

    public scZoneData ZoneData
    {
        get { return m_zoneData; }
        set
        {
            m_zoneData = value;
            m_zoneNumberText.text = string.Empty + m_zoneData.ZoneNumber;
        }
    }
}
