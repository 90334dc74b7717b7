using UnityEngine;

public class scBaseCollectable : MonoBehaviour, iRewindable
{
    /// <summary>
    /// Grace period in seconds, timed with scController.DeltaTime. Neither collecting nor chasing
    /// starts until it has passed.
    /// </summary>
    private float m_graceOnCreationTimer = 0.5f;

    /// <summary>
    /// The distance when the coin should come towards the rocket(initial speed)
    /// </summary>
    public float suckDistance = 3.5f;

    protected GameObject playerRocket;
    private bool chase;


    private Vector3 workVector = Vector3.zero;

    public float suckSpeed = 20f;

    //Grace check
    protected bool m_canCollect;
    private float m_graceOnCreationTime;

    protected scController m_controller;

    private scOrbit orbitScript;


    //Launcher: rewind stuff
    /// <summary>
    /// The recorded start transform.
    /// </summary>
    private TransformData m_startPosition;

    private bool m_hasRecorded;

    private bool m_previousOrbitScriptedEnabled;

    private float m_startSuckSpeed;

    private void Awake()
    {
        scRewindManager.AddRewindable(this);
    }

    void OnDestroy()
    {
        scRewindManager.RemoveRewindable(this);
    }

    // Use this for initialization
    void Start()
    {

        StartSetup();
    }

    /// <summary>
    /// Start SetUp called from outside to
    /// stop execution orde issues
    /// </summary>
    protected virtual void StartSetup()
    {
        playerRocket = GameObject.FindGameObjectWithTag("Rocket");
        orbitScript = GetComponent<scOrbit>();
        m_controller = FindObjectOfType<scController>();
    }

    // Update is called once per frame
    void Update()
    {
        // The timer accumulates during the grace period. m_canCollect turns on one frame after the
        // timer reaches the limit, so chasing can start one frame after that.
        if (!m_canCollect)
        {
            if (m_graceOnCreationTime < m_graceOnCreationTimer)
            {
                m_graceOnCreationTime += scController.DeltaTime;
            }
            else
            {
                m_canCollect = true;
            }
        }
        else
        {
            //Suck coin towards rocket if dsitance between it and the rocket is close
            if (playerRocket != null && !m_controller.getIsDead())
            {
                // Once chase is set the distance check no longer matters, and the coin follows the
                // rocket at any range.
                if (Vector3.Distance(transform.position, playerRocket.transform.position) < suckDistance || chase)
                {
                    workVector = Vector3.zero;

                    Vector3 direction = playerRocket.transform.position - transform.position;
                    direction.Normalize();
                    // Only x and y move, so z is kept. Example: direction (0.6, 0.8), speed 20,
                    // delta 0.02 gives a step of (0.24, 0.32).
                    workVector.x += direction.x * suckSpeed;
                    workVector.y += direction.y * suckSpeed;
                    workVector *= scController.DeltaTime;
                    transform.position += workVector;

                    // Chase stays on until Restore, and the orbit is switched off so it no longer
                    // moves the coin.
                    chase = true;

                    if (orbitScript != null)
                    {
                        orbitScript.enabled = false;
                    }
                }
            }

            if (chase)
            {
                // Speed grows by 3 per second while chasing, even when the rocket is gone or the
                // player is dead. Record and Restore save and reset it.
                suckSpeed += 3f * scController.DeltaTime;
            }
        }
    }

    /// <summary>
    /// Restores the recorded state.
    /// </summary>
    public void Restore()
    {
        // Without a prior Record this does nothing. m_canCollect and the grace timer are not reset
        // here.
        if (m_hasRecorded)
        {
            transform.position = m_startPosition.position;
            transform.rotation = m_startPosition.rotation;
            chase = false;
            suckSpeed = m_startSuckSpeed;

            if (orbitScript != null)
            {
                //Restore previous state
                orbitScript.enabled = m_previousOrbitScriptedEnabled;
            }
        }
    }

    /// <summary>
    /// Restore only the non pos agets
    /// </summary>
    public void RestoreAfterRocketRestore()
    {
        
    }

    /// <summary>
    /// Record the collectable's state.
    /// </summary>
    public void Record()
    {
        m_hasRecorded = true;
            // Only position, rotation, suck speed and the orbit enabled state are used by Restore.
            m_startPosition = transform.Clone();
        m_startSuckSpeed = suckSpeed;

        if (orbitScript != null)
        {
            m_previousOrbitScriptedEnabled = orbitScript.enabled;
        }
    }
}
