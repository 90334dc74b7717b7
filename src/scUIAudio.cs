/*
 * Each UI sound method hands its clip to PlayClip, which loads it into the one shared AudioSource
 * and plays it.
 */
using UnityEngine;

/// <summary>
/// Plays the UI's sound effects through one AudioSource.
/// </summary>
public class scUIAudio : MonoBehaviour
{
    public AudioSource m_audioSource;

    public AudioClip m_buttonClickedClip;
    public AudioClip m_purchaseCompleteClip;
    public AudioClip m_tokenSpendClip;

    public void PlayButtonClicked()
    {
        PlayClip(m_buttonClickedClip);
    }

    public void PlayPurchaseComplete()
    {
        PlayClip(m_purchaseCompleteClip);
    }

    public void PlayTokenSpendSFX()
    {
        PlayClip(m_tokenSpendClip);
    }

    /// <summary>
    /// Sharing one source means a new clip replaces any sound still playing on it.
    /// </summary>
    private void PlayClip(AudioClip clip)
    {
        m_audioSource.clip = clip;
        m_audioSource.Play();
    }
}
