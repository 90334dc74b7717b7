/*
 * Glides this object toward the point given to MoveTowards with SmoothDamp, using a 0.5 second
 * smooth time, a top speed of 5000 and scController.DeltaTime. It snaps to the point and stops
 * once within 0.2 units, and CameraStartPos exposes where it stood at Start.
 */
using UnityEngine;

public class scLevelSelectCamera : MonoBehaviour
{
    bool move;
    Vector3 targetPos;

    Vector3 m_cameraStartPos;

    Vector3 veloctiy;
    float m_smoothTime = 0.5f;

    public Vector3 CameraStartPos
    {
        get
        {
            return m_cameraStartPos;
        }
    }

    // Use this for initialization
    void Start()
    {
        m_cameraStartPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (move)
        {
            if (Vector3.Distance(transform.position, targetPos) > 0.2f)
            {
                transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref veloctiy, m_smoothTime, 5000.0f, scController.DeltaTime);
            }
            else
            {
                transform.position = targetPos;
                move = false;
            }
        }
    }

    public void MoveTowards(Vector3 pos)
    {
        targetPos = pos;
        move = true;
        // Velocity is cleared so each new move starts from rest.
        veloctiy = Vector3.zero;
    }
}
