using UnityEngine;
using UnityEngine.UI;
using LorriMex.Core;

public class scRestoreIAPPopup : MonoBehaviour
{
    
    /// <summary>
    /// Refernece to the popup panel to enable
    /// </summary>
    public GameObject m_enableObj;

    /// <summary>
    /// Text that will have the restore result message on it
    /// </summary>
    public Text m_messageText;

    /// <summary>
    /// Animator reference for In/Out Anim
    /// </summary>
    public Animator m_animator;


    public void Show(bool succesfullyRestored)
    {
        // A zero-length cross-fade jumps straight to the state. State names must match the
        // animator controller exactly.
        m_animator.CrossFade("InformationPoup_In", 0f);
        m_animator.enabled = true;

        m_enableObj.SetActive(true);

        // Both localisation keys must exist in LocalisationSystem.
        m_messageText.text = (succesfullyRestored )? LocalisationSystem.Instance.GetText("TEXT_RESTOREPURCHASESUCCESS") : LocalisationSystem.Instance.GetText("TEXT_RESTOREPURCHASEFAIL");
    }

    public void Close()
    {
        // Only plays the Out state. It does not deactivate m_enableObj itself.
        m_animator.CrossFade("InformationPoup_Out", 0f);
        m_animator.enabled = true;
    }
}
