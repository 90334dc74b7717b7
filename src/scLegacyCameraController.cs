/*
 * Drives a camera that follows a rocket through a level, with a separate zoom-out sequence at
 * level end. CameraSetup must run first, because it sets the input handler, controller, zone list
 * and rocket script that the other methods dereference. SetInitalValues then places the camera.
 * CameraMoveLogic runs each frame and picks a target position and rotation, in order, from the
 * rocket, the asteroid it is attached to, and any camera zone. cameraEndControl replaces it at
 * level end, zooming toward the attached asteroid until it fades, flashes and changes level. All
 * of these share targetPos, targetQuant, startRotation and rotationTime.
 */
using UnityEngine;

public class scLegacyCameraController : MonoBehaviour {
    GameObject target;
    GameObject startObject;
    scRocket targetScript;
    Vector3 targetPos = new Vector3();
    Vector3 targetRotation = new Vector3();
    Vector3 cameraBaseRotation = new Vector3(0,0,0);
    /// <summary>
    /// Speed in units per second for the follow move: MoveTowards may move at most
    /// moveTime*DeltaTime per frame. It starts at 35 and drops to 20 once the intro ends.
    /// </summary>
    private float moveTime = 35;
    private float startMoveDelay = 1;
    private float cameraZ = -60;
    private bool inPlace;
    private bool wasPressed = false;
    bool startMove = false;
    private bool canControl = false;
    bool firstFinishedFrame = true;
    float zoomDelay = 1;

    float startMoveTime = 0;
    Vector3 shakeAmount = Vector3.zero;

    /// <summary>
    /// A null argument keeps the current field. An explicit position is used as given, including
    /// its z. Otherwise the camera starts at startObject, or at target when there is none, at depth
    /// cameraZ. target must already be set, since it is read unconditionally below.
    /// </summary>
    public void SetInitalValues(GameObject _target, GameObject _startTarget, Vector3? _targetPos)
    {
        if(_target != null)
        {
            target = _target;
        }

        if(_startTarget != null)
        {
            startObject = _startTarget;
        }

        if(_targetPos != null)
        {
            targetPos = _targetPos.Value;

        }else
        {
            if(startObject == null)
            {
                targetPos = target.transform.position;
            }else
            {
                targetPos = startObject.transform.position;
            }

            targetPos.z = cameraZ;
        }

        transform.position = targetPos;
        // After placing the camera, aim back at the rocket. The z taken here is replaced by
        // cameraZ on the next CameraMoveLogic frame.
        targetPos = target.transform.position;
        // Setting startRotation and targetQuant to the current rotation means no rotation blend is
        // pending at the start.
        startRotation = transform.rotation;
        targetQuant = transform.rotation;
    }

    public void CameraSetup(scInputHandler inputHander, scController controller, scScreenFlash screenFlash)
    {
        m_inputHandler = inputHander;
        m_controller = controller;
        m_screenFlash = screenFlash;
        target = GameObject.FindGameObjectWithTag("Rocket");
        // The rocket is the fallback start object, but the first LevelEndPlanet found replaces it,
        // so the intro begins at the level end.
        startObject = target;
        scAsteroid[] asteroids = FindObjectsOfType<scAsteroid>();
        foreach (scAsteroid a in asteroids)
        {
            if(a.getPlanetType() == PlanetTypesKing.PlanetTypes.LevelEndPlanet)
            {
                startObject = a.gameObject;
                break;
            }
        }

        cameraZones = FindObjectsOfType<scCameraZone>();
        targetScript = target.GetComponent<scRocket>();
    }

    public void CameraMoveLogic() {
        if (inPlace == false)
        {
            // Intro phase. Distance is measured on x and y only (Vector2), so depth is ignored.
            // While more than 20 units away, a touch snaps the camera to the rocket.
            if (Vector2.Distance(transform.position, targetPos) > 20)
            {
                if (m_inputHandler.getScreenIsTouched())
                {
                    SetPosition(target.transform.position);
                    wasPressed = true;
                }
            }
            else if (wasPressed == false && Vector2.Distance(transform.position, targetPos) <= 20)
            {
                // Coming within 20 units without a touch ends the intro on its own.
                moveTime = 20;
                inPlace = true;
                startMove = true;
            }
            // Releasing after a snap-press also ends the intro.
            if (wasPressed == true && m_inputHandler.getScreenIsTouched() == false)
            {
                inPlace = true;
                moveTime = 20;
                startMove = true;
            }

            // A touch while far away already set wasPressed above, so this only fires on a frame
            // that first comes within 20 units while touched.
            if(wasPressed == false && m_inputHandler.getScreenIsTouched() == true)
            {
                canControl = true;
            }
        }else
        {
            canControl = true;
        }

        // The default aim is the rocket at depth cameraZ with base rotation. With no target, the
        // camera aims at the origin with z 0.
        if (target != null)
        {
            targetPos.x = target.transform.position.x;
            targetPos.y = target.transform.position.y;
            targetPos.z = cameraZ;
            targetRotation = cameraBaseRotation;
        }
        else
        {
            targetPos = Vector3.zero;
        }


        bool cameraRotationStart = false;
        bool inCameraZone = false;
        scCameraZone cz = null;
        // The first zone that reports the player wins. Later zones are ignored even if they
        // overlap.
        foreach(scCameraZone c in cameraZones)
        {
            if (c.GetPlayerInMe)
            {
                inCameraZone = true;
                cz = c;
                break;
            }
        }
        

        /*
         *
         * Zone Stuff
         * 
        */
        if (inCameraZone && !lastFrameInCameraZone)
        {
            // Rotation is re-evaluated only on the frame the camera enters a zone, not on every
            // frame inside it.
            cameraRotationStart = true;
        }
        lastFrameInCameraZone = inCameraZone;

        if (targetScript != null && target != null)
        {
            if (targetScript.getIsAttached() == false)
            {
                if (!inCameraZone ||
                    (inCameraZone && !cz.customCameraPos))
                {
                    targetPos.x = target.transform.position.x;
                    targetPos.y = target.transform.position.y;
                    targetPos.z = cameraZ;
                    targetRotation = cameraBaseRotation;
                }
                // lastAttached is still set on the first frame after detaching, so a blend back to
                // base rotation starts once, unless the zone fixes rotation. Here targetRotation
                // is the zero base, so Euler gives identity.
                if (lastAttached != null)
                {
                    if (!inCameraZone ||
                    (inCameraZone && !cz.customCameraRotation))
                    {
                        targetQuant = Quaternion.Euler(targetRotation);
                        rotationTime = 0;
                        startRotation = transform.rotation;
                    }
                }
                lastAttached = null;
            }
            else
            {
                // When attached, aim at the asteroid's custom camera position or at its centre. A
                // custom z of 0 keeps the current z: for example, a custom position of (10,5,0)
                // gives a target of (10,5,-60).
                scAsteroid attachedAsteroid = targetScript.getAttachedAsteroid();
                if (!inCameraZone ||
                    (inCameraZone && !cz.customCameraPos))
                {
                    if (attachedAsteroid.getHasCustomCamera())
                    {
                        targetPos.x = attachedAsteroid.getCustomCameraPos().x;
                        targetPos.y = attachedAsteroid.getCustomCameraPos().y;
                        if (attachedAsteroid.getCustomCameraPos().z != 0)
                        {
                            targetPos.z = attachedAsteroid.getCustomCameraPos().z;
                        }
                    }
                    else
                    {
                        targetPos.x = targetScript.getAttachedAsteroid().transform.position.x;
                        targetPos.y = targetScript.getAttachedAsteroid().transform.position.y;
                    }
                }

                if(!inCameraZone ||
                    (inCameraZone && !cz.customCameraRotation))
                {
                    if (attachedAsteroid.getHasCustomCameraRotation())
                    {
                        targetRotation = attachedAsteroid.getCustomCameraRotation();
                    }
                    else
                    {
                        targetRotation = cameraBaseRotation;
                    }
                }
                
                // Attaching from free flight forces the rotation block below to recompute.
                if(lastAttached == null)
                {
                    cameraRotationStart = true;
                }
                lastAttached = attachedAsteroid;
            }
        }
        //Custom Camera Zone
        if (inCameraZone)
        {
            // Zone values override everything chosen above. A zone z of 0 again means use cameraZ.
            if (cz.customCameraPos)
            {
                targetPos = cz.cCameraPos;
                if (cz.cCameraPos.z == 0)
                {
                    targetPos.z = cameraZ;
                }
            }
            if (cz.customCameraRotation)
            {
                targetRotation = cz.cCameraRotation;
            }
        }

        /*
         *
         * Camera Rotation
         * 
         */
        if (cameraRotationStart)
        {
            // Target quant plus our changed up direction times our change speed pitch, yaw, roll
            Quaternion beforeQuant = targetQuant;
            Quaternion upDown = Quaternion.AngleAxis(targetRotation.x, Vector3.right);
            Quaternion leftRight = Quaternion.AngleAxis(targetRotation.y, Vector3.up);
            Quaternion spin = Quaternion.AngleAxis(targetRotation.z, Vector3.forward);
            // Rotation is composed as pitch, then yaw, then roll. The blend is restarted only when
            // the result differs, so re-triggering with the same angles does not jerk the camera.
            targetQuant = upDown * leftRight * spin;
            if(targetQuant != beforeQuant)
            {
                rotationTime = 0;
                startRotation = transform.rotation;
            }
        }

        /*
         *
         * Camera moving
         * 
         */
        if (startMove)
        {
            // Camera Position
            
            transform.position = Vector3.MoveTowards(transform.position, targetPos, moveTime*scController.DeltaTime);
            // Shake is added after the move and then cleared. It lasts one frame and never enters
            // targetPos, so MoveTowards pulls the camera back on the next frame.
            transform.position += shakeAmount;
            shakeAmount = Vector3.zero;

            // rotationTime rises by 1 per second and is clamped at 1, so each rotation blend takes
            // about one second.
            if (rotationTime < 1)
            {
                rotationTime += 1 * scController.DeltaTime;
            }
            else
            {
                rotationTime = 1;
            }
            transform.rotation = Quaternion.Lerp(startRotation, targetQuant, rotationTime);
        }
        else if(startMoveTime < startMoveDelay)
        {
            // If the intro has not set startMove, the camera waits startMoveDelay seconds (1)
            // before following.
            startMoveTime += 1 * scController.DeltaTime;
        }
        else
        {
            startMove = true;
        }
    }
    

    float zoomTime = 0;
    Vector3 finishedZoomPos;
    scAsteroid lastAttached;
    Quaternion targetQuant;
    float rotationTime = 0;
    Quaternion startRotation;

    scCameraZone[] cameraZones;
    private bool lastFrameInCameraZone;

    public Animator m_cameraTransitionAnimator;
    private bool m_fadeOutPlaying;
    private scInputHandler m_inputHandler;
    private scController m_controller;
    private scScreenFlash m_screenFlash;

    /// <summary>
    /// Called each frame in place of CameraMoveLogic at level end. The rocket must be attached on
    /// the first call, because the asteroid position is read then.
    /// </summary>
    public void cameraEndControl()
    {
        if (firstFinishedFrame)
        {
            finishedZoomPos = targetScript.getAttachedAsteroid().transform.position;
            targetPos.x = transform.position.x;
            targetPos.y = transform.position.y;
            firstFinishedFrame = false;
            startRotation = transform.rotation;
            // Only the roll is kept, so the camera levels pitch and yaw over about one second.
            targetQuant = Quaternion.Euler(new Vector3(0, 0, targetRotation.z));
            rotationTime = 0;
        }

        targetPos.z = transform.position.z;
        // x and y ease toward the asteroid by a fraction 5*DeltaTime of the remaining gap each
        // frame.
        targetPos.x = Mathf.Lerp(targetPos.x, finishedZoomPos.x, 5 * scController.DeltaTime);
        targetPos.y = Mathf.Lerp(targetPos.y, finishedZoomPos.y, 5 * scController.DeltaTime);

        if (rotationTime < 1)
        {
            rotationTime += 1 * scController.DeltaTime;
        }
        else
        {
            rotationTime = 1;
        }
        transform.rotation = Quaternion.Lerp(startRotation, targetQuant, rotationTime);

        // After zoomDelay seconds, z rises by 80 per second. Starting at -60, z is already above
        // -80, so the fade starts on the first zoom frame. It reaches -10 after about 0.63 s, then
        // flashes on every frame, and passes 5 after about 0.81 s, calling changeLevel on each
        // frame from then on.
        if (zoomTime >= zoomDelay)
        {
            if (targetPos.z > -80 && !m_fadeOutPlaying)
            {
                m_controller.FadeBGMusicOut();
                m_cameraTransitionAnimator.Play("FadeOut");
                m_fadeOutPlaying = true;
            }
            if (targetPos.z > -10)
            {   
                m_screenFlash.FlashOnAlways();
            }
            if (targetPos.z > +5)
            {
                m_controller.changeLevel();
            }
            targetPos.z += 80 * scController.DeltaTime;
        }
        else
        {
            zoomTime += 1 * scController.DeltaTime;
        }

        transform.position = targetPos;
    }

    private Vector3 m_workVector = new Vector3();
    /// <summary>
    /// Keeps x and y but always forces depth to cameraZ. m_workVector is reused to build the
    /// position.
    /// </summary>
    public void SetPosition(Vector3 _pos)
    {
        m_workVector = _pos;
        m_workVector.z = cameraZ;
        transform.position = m_workVector;
    }

    /// <summary>
    /// canControl becomes true once the intro ends or on the touch case above. No shown code sets
    /// it back to false.
    /// </summary>
    public bool getCanControl()
    {
        return canControl;
    }

    /// <summary>
    /// Replaces any pending shake rather than adding to it. It is applied only by a later
    /// CameraMoveLogic frame once startMove is true.
    /// </summary>
    public void SetShakeAmount(Vector3 shake)
    {
        shakeAmount = shake;
    }
}
