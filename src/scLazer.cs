/*
 * Keeps a laser beam's length matched to the nearest hit along the object's up axis, and places an
 * impact particle at that hit point. Awake picks how many frames pass between raycasts from the
 * quality setting. Start caches the rotor's speed, offsets the cycle timer by the start delay and
 * applies the initial on state. Update raycasts on its interval, then runs the optional on/off
 * cycle. SetLazerActive is where the beam and particle are switched and a rotor speed change is
 * started. StartGradualSpeedChange keeps a single coroutine easing the rotor speed.
 */
using UnityEngine;
using System.Collections;

public class scLazer : MonoBehaviour
{
    /// <summary>
    /// Current on state; assign it through LazerOn or SetLazerActive so the beam, impact particle
    /// and rotor spin stay in step with it.
    /// </summary>
    public bool m_lazerOn = true;

    public bool LazerOn
    {
        get { return m_lazerOn; }
        set
        {
            SetLazerActive(value);
        }
    }

    /// <summary>
    /// Raycast range, and the beam length used when nothing is hit.
    /// </summary>
    public float m_maxLazerLength = 15.0f;

    public GameObject m_lazerBeam;
    public GameObject m_lazerImplactParticle;

    public scVisualRotate m_visualRotate;

    float m_startSpeed;
    /// <summary>
    /// Divisor for the beam scale; it stays 1 in this class, so the scale equals the distance in
    /// world units.
    /// </summary>
    float m_startSize = 1;

    public Animator m_glowAnimator;
    public GameObject m_suckParticle;

    /// <summary>
    /// A static laser raycasts only once, on the first pass that reaches the frame delay, then
    /// keeps that beam length.
    /// </summary>
    public bool m_isStatic;

    Vector3 workVector;

    Transform m_lazerBeamTransform;

    public bool m_onOffLazer;
    public float m_onTime;
    public float m_offTime;
    public float m_startDelay;

    /// <summary>
    /// Seconds spent in the current on or off phase; Start moves it below zero by m_startDelay to
    /// postpone the first switch.
    /// </summary>
    float m_currentStateTime = 0;

    Ray m_ray;

    Coroutine m_coroutine;

    Transform m_transform;

    Transform m_lazerImpactTransform;

    int m_frameUpdateDelay = 2;

    bool m_doneInitalSetup = false;

    int frameCount = 0;

    bool m_hasStartedSpinningLazer = false; //make sure start spinning of lazer only happen once in on off mode

    void Awake()
    {
        m_transform = transform;

        //if low quality, do raycast checks every 5 frames, not just every 2
        if (scController.GameDataInstance.Quality != (int)QualityLevels.High)
        {
            m_frameUpdateDelay = 5;
        }
        else
        {
            m_frameUpdateDelay = 2;
        }
    }

    void Start()
    {
       m_lazerBeamTransform = m_lazerBeam.transform;

        if (m_visualRotate != null)
            m_startSpeed = m_visualRotate.m_rotationSpeed;

        if (m_lazerImplactParticle == null)
        {
            Debug.LogError("Error: Lazer in scene missing impact particle [CLICK ME]", gameObject);
        }

        if (m_onOffLazer)
        {
            m_currentStateTime -= m_startDelay;
        }

        // Applies the inspector's initial state through the same path as runtime toggles, so a
        // laser that starts off also begins spinning down to zero.
        SetLazerActive(m_lazerOn);

        m_lazerImpactTransform = m_lazerImplactParticle.transform;
    }

    void OnEnable()
    {
        m_lazerBeam.SetActive(true);
        m_lazerImplactParticle.SetActive(true);
    }
    //To convince vs that they always should be on in editor, it was never disabling them properly. This solves that
    void OnDisable()
    {
        m_lazerBeam.SetActive(false);
        m_lazerImplactParticle.SetActive(false);
    }
	// Update is called once per frame
	void Update ()
    {
        if ((!m_isStatic) || (m_isStatic && !m_doneInitalSetup))
        {
            // frameCount is compared before it is incremented, so with a delay of 2 the raycast
            // runs on the third Update and then on every third one after the reset; with 5 it runs
            // on every sixth.
            if (frameCount++ >= m_frameUpdateDelay)
            {
                m_doneInitalSetup = true;

                frameCount = 0;

                m_ray.origin = m_transform.position;
                m_ray.direction = m_transform.up.normalized;
                float displayLength = m_maxLazerLength / m_startSize;
                RaycastHit hit = new RaycastHit();

                // Layer 14 is excluded from the raycast by inverting a mask that has only that bit
                // set.
                int layerMask = 1 << 14;

                if (Physics.Raycast(m_ray, out hit, m_maxLazerLength, ~layerMask))
                {
                    // Example: a hit at 6 units with m_startSize 1 sets the beam's local y scale
                    // to 6; with no hit it stays at the full 15.
                    displayLength = hit.distance / m_startSize;

                    // The impact particle is reactivated only while the laser is on, so a laser
                    // that is off keeps it hidden even when the ray hits.
                    if (m_lazerOn && !m_lazerImplactParticle.activeInHierarchy)
                    {
                        m_lazerImplactParticle.SetActive(true);
                    }

                    m_lazerImpactTransform.position = hit.point;
                }
                else if ((m_lazerImplactParticle != null) && m_lazerImplactParticle.activeInHierarchy)
                {
                    m_lazerImplactParticle.SetActive(false);
                }

                //prewarm laser
                {
                    workVector = m_lazerBeamTransform.localScale;
                    workVector.y = displayLength;
                    m_lazerBeamTransform.localScale = workVector;
                }
            }
        }

        // Runs every frame, independent of the raycast interval.
        LazerOnOffControl();
    }

    void LazerOnOffControl()
    {
        if (m_onOffLazer)
        {
            m_currentStateTime += 1 * scController.DeltaTime;
            if (m_lazerOn)
            {
                if (m_currentStateTime >= m_onTime)
                {
                    // The modulo keeps the overshoot instead of zeroing it; for example, onTime 3
                    // and a timer of 3.02 start the off phase at 0.02.
                    m_currentStateTime %= m_onTime;
                    if (scController.GameDataInstance.Quality == (int)QualityLevels.High)
                    {
                        if (m_suckParticle.activeInHierarchy)
                        {
                            m_suckParticle.SetActive(false);
                        }
                    }
                    
                    SetLazerActive(false);

                    m_hasStartedSpinningLazer = false;
                }
            }
            else
            {
                // One second before the off phase ends, the warm-up starts once: the particle on
                // high quality, the glow "On" state and a spin-up to the saved speed, guarded by
                // m_hasStartedSpinningLazer.
                if ((m_currentStateTime >= m_offTime - 1) && !m_hasStartedSpinningLazer)
                {
                    if (scController.GameDataInstance.Quality == (int)QualityLevels.High)
                    {
                        m_suckParticle.SetActive(true);
                    }
                    
                    m_glowAnimator.enabled = true;
                    m_glowAnimator.Play("On");
                    StartGradualSpeedChange(m_startSpeed, 0.5f);

                    m_hasStartedSpinningLazer = true;
                }

                if (m_currentStateTime >= m_offTime)
                {
                    m_currentStateTime %= m_offTime;
                    m_glowAnimator.Play("Off");

                    // In on/off mode, SetLazerActive(true) starts no spin-up, because the warm-up
                    // above already did.
                    SetLazerActive(true);
                }

            }
        }
    }

    //Gradually stops the spin, very cool
    void SetLazerActive(bool active)
    {
        m_lazerOn = active;
        m_lazerBeam.SetActive(active);
        m_lazerImplactParticle.SetActive(active);

        // Turning off always spins down to zero; turning on spins up only for lasers without the
        // on/off cycle.
        if (active == false)
        {
            StartGradualSpeedChange(0, 0.5f);
        }
        else if (m_onOffLazer == false)
        {
            StartGradualSpeedChange(m_startSpeed, 0.5f);
        }
    }

    void StartGradualSpeedChange(float targetSpeed, float changeSpeed)
    {
        // Stopping the previous coroutine first keeps a single speed change running, so a
        // spin-down and a spin-up never fight over the rotation speed.
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }

        m_coroutine = StartCoroutine(GradualSpeedChange(targetSpeed, changeSpeed));
    }

    IEnumerator GradualSpeedChange(float targetSpeed, float changeSpeed)
    {
        // A laser without a rotor, which Start allows, has no speed to change.
        if (m_visualRotate == null)
        {
            yield break;
        }

        if (m_visualRotate.m_rotationSpeed > targetSpeed)
        {
            while (m_visualRotate.m_rotationSpeed > targetSpeed)
            {
                // Speed moves by 500 per second of scController.DeltaTime each frame, so going
                // from 250 to 0 takes about half a second; the last step can overshoot, and the
                // assignment after the loops corrects it.
                m_visualRotate.m_rotationSpeed -= 500 * scController.DeltaTime;

                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            while (m_visualRotate.m_rotationSpeed < targetSpeed)
            {
                m_visualRotate.m_rotationSpeed += 500 * scController.DeltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        m_visualRotate.m_rotationSpeed = targetSpeed;
    }
}
