using UnityEngine;

/// <summary>
/// Holds the graphics quality in use and whether automatic quality detection is blocked (popups
/// and menus block it while they are up). The quality in use is the saved one, applied on Start and
/// by UpdateAll after the settings change it.
/// </summary>
public class scAutomaticQualityDetection : MonoBehaviour
{
    //--The quality applied: 0 low, 2 high (QualityLevels.High)
    public static int CurrentQuality;

    private static bool m_detectionBlocked = false;

    public static bool DetectionBlocked
    {
        get { return m_detectionBlocked; }
    }

    public static void BlockQualityDetection()
    {
        m_detectionBlocked = true;
    }

    public static void unBlockQualityDetection()
    {
        m_detectionBlocked = false;
    }

    void Start()
    {
        UpdateAll();
    }

    public void UpdateAll()
    {
        CurrentQuality = scController.GameDataInstance.Quality;
    }
}
