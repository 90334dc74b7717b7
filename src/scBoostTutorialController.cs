using UnityEngine;

/// <summary>
/// Placed in the level that teaches the boost swipe. Until the first boost a swipe boosts for free
/// there; that boost saves BOOST_TUTORIAL_COMPLETED, which ends the tutorial for good.
/// </summary>
public class scBoostTutorialController : MonoBehaviour
{
    private bool m_tutorialInProgress = false;
    private scCancelLaunch m_cancelLaunch;

    public bool TutorialInProgress
    {
        get
        {
            return m_tutorialInProgress;
        }
    }

    void Awake()
    {
        m_tutorialInProgress = !scController.GameDataInstance.GetProfileBool(scGameData.BOOST_TUTORIAL_COMPLETED);
    }

    void Start()
    {
        m_cancelLaunch = FindObjectOfType<scCancelLaunch>();
        m_cancelLaunch.RegisterBoostUsed(BoostUsed);
    }

    void OnDestroy()
    {
        m_cancelLaunch.UnregisterBoostUsed(BoostUsed);
    }

    private void BoostUsed()
    {
        if (m_tutorialInProgress)
        {
            m_tutorialInProgress = false;
            scController.GameDataInstance.SetProfileBoolAndSave(scGameData.BOOST_TUTORIAL_COMPLETED, true);
        }
    }
}
