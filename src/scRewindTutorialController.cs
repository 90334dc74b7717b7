using UnityEngine;

/// <summary>
/// The rewind tutorial: on the first death with a recorded landing the action menu starts it, it
/// gives one free rewind, and the rewind ends it with REWIND_TUTORIAL_COMPLETED saved.
/// </summary>
public class scRewindTutorialController : MonoBehaviour
{
    public Animator m_tutorialAnimator;

    private bool m_rewindTutorialInProgress = false;

    public bool RewindTutorialInProgress
    {
        get
        {
            return m_rewindTutorialInProgress;
        }
    }

    public bool ShouldShowRewindTutorial()
    {
        if (scController.GameDataInstance.GetProfileBool(scGameData.REWIND_TUTORIAL_COMPLETED))
        {
            return false;
        }

        return FindObjectOfType<scRewindManager>().HasRecordedData;
    }

    public void StartRewindTutorial()
    {
        m_rewindTutorialInProgress = true;

        m_tutorialAnimator.enabled = true;
        m_tutorialAnimator.CrossFade("RewindTutorial_In", 0);
    }

    public void EndRewindTutorial()
    {
        m_rewindTutorialInProgress = false;
        scController.GameDataInstance.SetProfileBoolAndSave(scGameData.REWIND_TUTORIAL_COMPLETED, true);

        m_tutorialAnimator.enabled = true;
        m_tutorialAnimator.CrossFade("RewindTutorial_Out", 0);
    }
}
