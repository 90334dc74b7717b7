using UnityEngine;

/// <summary>
/// The graphics quality in use is the saved one (scGameData.Quality), which the lasers read
/// themselves; nothing detects a quality here, so popups and menus block and unblock nothing, and
/// UpdateAll, called after the settings change it, has nothing to apply.
/// </summary>
public class scAutomaticQualityDetection : MonoBehaviour
{
    public static void BlockQualityDetection()
    {
    }

    public static void unBlockQualityDetection()
    {
    }

    public void UpdateAll()
    {
    }
}
