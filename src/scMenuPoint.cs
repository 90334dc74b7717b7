/*
 * Orbits this object around the object given to Setup, about the world up axis, at speed degrees
 * per second scaled by scController.DeltaTime; Setup must run before the first Update. LerpToLock
 * moves it to a point over 0.3 seconds and afterwards keeps placing it there each frame,
 * overriding the orbit, until stopLerp is called.
 */
using UnityEngine;

public class scMenuPoint : MonoBehaviour
{
    GameObject m_orbitSun = null;
    float speed = 0;

    bool m_doLerp = false;
    float lerpLength = 0.3f;
    Vector3 targetPos;
    Vector3 startPos;
    float lerpTime = 0.0f;

    public void Setup(GameObject sunObject)
    {
        m_orbitSun = sunObject;
    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(m_orbitSun.transform.position, Vector3.up, speed * scController.DeltaTime);

        if (m_doLerp)
        {
            if (lerpTime < lerpLength)
            {
                lerpTime += scController.DeltaTime;
                transform.position = Vector3.Lerp(startPos, targetPos, lerpTime / lerpLength);
            }
            else
            {
                transform.position = targetPos;
            }
        }
        
    }

    public void setSpeed(float _speed)
    {
        speed = _speed;
    }

    public void LerpToLock(Vector3 pos)
    {
        m_doLerp = true;
        lerpTime = 0.0f;
        targetPos = pos;
        startPos = transform.position;
    }

    public void stopLerp()
    {
        m_doLerp = false;
    }
}
