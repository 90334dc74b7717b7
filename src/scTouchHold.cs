using UnityEngine;

/// <summary>
/// The hold-to-cancel ring. It shows at the first touch once the finger has been held, follows the
/// finger, and its rectangle is the safe area: scCancelLaunch tests the first touch position
/// against it, so dragging the finger far enough from where it went down takes that point out of
/// the ring and cancels the launch.
/// </summary>
public class scTouchHold : MonoBehaviour
{
    public Animator m_animator;

    /// <summary>
    /// The ring; its rectangle, in screen points, is the safe area.
    /// </summary>
    public RectTransform m_ring;

    /// <summary>
    /// The mark inside the ring that shows the held finger while it stays in the safe area.
    /// </summary>
    public RectTransform m_holdIndicator;

    public void Show(Vector2 screenPos)
    {
        m_ring.position = screenPos;
        m_holdIndicator.position = screenPos;
        PlayState("TouchHold_In");
    }

    /// <summary>
    /// Called while the finger is held inside the safe area.
    /// </summary>
    public void UpdateHold(Vector2 screenPos)
    {
        m_holdIndicator.position = screenPos;
    }

    /// <summary>
    /// Called every held frame, inside or outside the safe area: the ring follows the finger.
    /// </summary>
    public void UpdateAll(Vector2 screenPos)
    {
        m_ring.position = screenPos;
    }

    public void LeftHex()
    {
        PlayState("TouchHold_LeftHex");
    }

    public void ReEnterHex()
    {
        PlayState("TouchHold_ReEnterHex");
    }

    /// <summary>
    /// Released inside the safe area: the ship launches.
    /// </summary>
    public void HideInside()
    {
        PlayState("TouchHold_OutInside");
    }

    /// <summary>
    /// Released outside the safe area: the launch is cancelled.
    /// </summary>
    public void HideOutside()
    {
        PlayState("TouchHold_OutOutside");
    }

    public bool TouchInsideSafeArea(Vector2 point)
    {
        Rect rect = m_ring.rect;
        Vector3 position = m_ring.position;

        float minX = position.x - rect.width * m_ring.pivot.x;
        float minY = position.y - rect.height * m_ring.pivot.y;

        TouchHelpers.RectWithCornerPoints safeArea = new TouchHelpers.RectWithCornerPoints(minX, minX + rect.width, minY, minY + rect.height);

        return TouchHelpers.PointInsideRect(safeArea, point);
    }

    private void PlayState(string state)
    {
        m_animator.enabled = true;
        m_animator.Play(state);
    }
}
