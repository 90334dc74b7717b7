using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the pooled items shown on the zone and level select rings. An item follows the menu
/// point it is given; the scroller moves the points.
/// </summary>
public class scMenuItem : MonoBehaviour
{
    //--How long ShrinkOut takes; shorter than the level select's half-second wait before the pools take the items back
    private const float SHRINK_TIME = 0.25f;

    protected scMenuController m_menuController;

    //--The point this item sits on, null while it is off the ring
    private scMenuPoint m_zonePoint;
    //--Where the item was before its last follow step, so the scroller can tell the scroll direction
    private Vector3 m_lastFramePos;
    //--Scale the item had when the pool made it, restored on Activate after a shrink
    protected Vector3 m_originalScale;

    private string m_prefabName;

    //--The pool key the item goes back to
    public string PrefabName
    {
        get { return m_prefabName; }
        set { m_prefabName = value; }
    }

    //--Called once by the pool after the item is made
    public virtual void Init()
    {
        m_originalScale = transform.localScale;
    }

    public void Activate()
    {
        transform.localScale = m_originalScale;
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void SetMenuController(scMenuController menuController)
    {
        m_menuController = menuController;
    }

    /// <summary>
    /// The item jumps onto the point at once and follows it from then on. Null leaves the item where
    /// it is.
    /// </summary>
    public void SetZonePoint(scMenuPoint point)
    {
        m_zonePoint = point;
        if (m_zonePoint != null)
        {
            transform.position = m_zonePoint.transform.position;
            m_lastFramePos = transform.position;
        }
    }

    public scMenuPoint GetZonePoint()
    {
        return m_zonePoint;
    }

    public Vector3 GetLastFramePos()
    {
        return m_lastFramePos;
    }

    /// <summary>
    /// Scales the item down to nothing, then deactivates it. An inactive item has nothing to shrink.
    /// </summary>
    public void ShrinkOut()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ScaleTo(Vector3.zero, SHRINK_TIME, true));
        }
    }

    //--Runs after the points have moved in Update, so the item sits on its point at the end of each frame
    void LateUpdate()
    {
        m_lastFramePos = transform.position;
        if (m_zonePoint != null)
        {
            transform.position = m_zonePoint.transform.position;
        }
    }

    protected IEnumerator ScaleTo(Vector3 targetScale, float time, bool deactivateAtEnd)
    {
        Vector3 startScale = transform.localScale;
        float elapsed = 0f;
        while (elapsed < time)
        {
            elapsed += scController.DeltaTime;
            transform.localScale = Vector3.Lerp(startScale, targetScale, elapsed / time);
            yield return null;
        }
        transform.localScale = targetScale;

        if (deactivateAtEnd)
        {
            Deactivate();
        }
    }
}
