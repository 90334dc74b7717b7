using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Records the rocket and every registered rewindable each time the ship lands, and puts them back
/// on a rewind. The rocket keeps its own lives count in its record, so a rewind also gives back
/// the lives it had on that planet.
/// </summary>
public class scRewindManager : MonoBehaviour
{
    /// <summary>
    /// The collectables add themselves in Awake and leave in OnDestroy; the rocket is found on
    /// Start and kept apart, because it must be restored before the others.
    /// </summary>
    private static List<iRewindable> m_rewindables = new List<iRewindable>();

    private scRocket m_rocket;
    private scRewindTutorialController m_rewindTutorialController;
    private bool m_hasRecordedData = false;
    private bool m_rocketWasAttached = false;

    public bool HasRecordedData
    {
        get
        {
            return m_hasRecordedData;
        }
    }

    public static void AddRewindable(iRewindable rewindable)
    {
        m_rewindables.Add(rewindable);
    }

    public static void RemoveRewindable(iRewindable rewindable)
    {
        m_rewindables.Remove(rewindable);
    }

    void Start()
    {
        m_rocket = FindObjectOfType<scRocket>();
        m_rewindTutorialController = FindObjectOfType<scRewindTutorialController>();
    }

    /// <summary>
    /// A landing is the rocket becoming attached after it has launched at least once, so the
    /// start planet the level begins on is not recorded.
    /// </summary>
    void Update()
    {
        bool attached = m_rocket.getIsAttached();

        if (attached && !m_rocketWasAttached && m_rocket.LaunchCount > 0)
        {
            Record();
        }

        m_rocketWasAttached = attached;
    }

    private void Record()
    {
        m_rocket.Record();

        for (int i = 0; i < m_rewindables.Count; ++i)
        {
            m_rewindables[i].Record();
        }

        m_hasRecordedData = true;
    }

    /// <summary>
    /// A rewind needs one left, unlimited rewinds, or the rewind tutorial's free one.
    /// </summary>
    public bool CanUseRewind()
    {
        return scController.GameDataInstance.TotalRewinds > 0 ||
               scController.GameDataInstance.UnlimitedRewinds ||
               m_rewindTutorialController.RewindTutorialInProgress;
    }

    public void OnRewind()
    {
        m_rocket.Restore();

        for (int i = 0; i < m_rewindables.Count; ++i)
        {
            m_rewindables[i].Restore();
        }

        m_rocket.RestoreAfterRocketRestore();

        for (int i = 0; i < m_rewindables.Count; ++i)
        {
            m_rewindables[i].RestoreAfterRocketRestore();
        }
    }
}
