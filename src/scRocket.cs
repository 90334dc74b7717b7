/*
 * Flies the player ship under scGravityMovement, lands it on nearby asteroids and launches it
 * again when a touch is released. Awake builds the ship model, trail and material from the
 * player's customisation choices and logs level-start analytics. Each Update checks for a landing
 * while the ship is free, reads input while it is attached, and drops the just-left asteroid from
 * gravity once the ship is out of its range. Landing and launching both go through SetIsAttached,
 * which switches trails and animators and fires the registered delegates. Camera zones are kept as
 * a stack whose last entry is current, and Record and Restore snapshot and restore position,
 * attached asteroid, lives and zones for rewinding.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class scRocket : MonoBehaviour, iRewindable
{
	/// <summary>
	/// True while the ship sits on an asteroid; it changes only through SetIsAttached, and Restore
	/// clears it directly.
	/// </summary>
	private bool isAttached = false;
	public bool IsAttachedToPlanet
	{ 
		get
		{ 
			return isAttached;
		}
	}
    public AudioSource m_audioSource;
    public AudioClip m_shipLaunchSFX;
    public AudioClip m_shipLandPlanetNormal;
    public AudioClip m_shipLandPlanetExplode;
	/// <summary>
	/// Starts true so lauchedControl runs from the first frame; landing and Restore clear it, and a
	/// launch sets it again.
	/// </summary>
	private bool isLaunched = true;
	/// <summary>
	/// The asteroid landed on. It stays set after launch so gravity keeps ignoring it, and
	/// lauchedControl clears it once the ship is far enough away.
	/// </summary>
	private scAsteroid attachedAsteroid;
	private scCameraController theCameraScript;
    private scPlayerRecorder theRecorder;
	private float time;
	private scInputHandler theInput;
	private scGravityMovement theGravityMovement;
	public scGravityMovement GravityMovement
	{
		get
		{
			return theGravityMovement;
		}
	}
	private int currentLaunchCount = 0;
	public int LaunchCount
	{ 
		get
		{ 
			return currentLaunchCount;
		}
	}
	public int maxLaunchCount = 3;
	private scController theController;
	/// <summary>
	/// Set by cancelLaunch; blocks the next touch-release launch and is cleared at the end of that
	/// same isAttachedControl call.
	/// </summary>
	private bool launchCanceled = false;
	/// <summary>
	/// Start clears this when a camera controller exists; after that, isAttachedControl copies
	/// GetCanControl into it every attached frame.
	/// </summary>
	private bool canFire = true;
	private float disableCount = 0;
	private bool disableControlsWhilePaused = false;
	public bool DisableControlsWhilePaused
	{ 
		set
		{
			// Restarting the counter gives the full 0.1 s wait that Update counts before it clears
			// the pause flag.
			disableCount = 0;
			disableControlsWhilePaused = value;
		} 
	}
	/// <summary>
	/// Unlike the pause flag, Update never clears this; only the setter does.
	/// </summary>
	private bool m_disableControls = false;

	public bool DisableControls
	{
		set
		{
			m_disableControls = value;
		}
	}

    private GameObject m_audioListener = null;
    public GameObject AudioListener
    {
        get
        {
            return m_audioListener;
        }
    }

	private Transform m_transform;
	public Transform Transform
	{
		get
		{
			// Awake also fills the cache, so the lazy path only runs if this is read before Awake.
			if( m_transform == null )
			{
                
                m_transform = transform;

            }

            return m_transform;
		}
	}

	public delegate void OnAttachedToPlanet(scAsteroid attachedAsteroid);
	public delegate void OnDetachFromPlanet();
    public delegate void OnEnterCameraZone(scCameraZone cameraZone);
    public delegate void OnLeaveCameraZone(scCameraZone cameraZone);
    public delegate void OnGracePeriodEnd();
	/// <summary>
	/// Ordered so that the most recently entered zone is at the end; CurrentCameraZone returns that
	/// entry, or null when the list is empty.
	/// </summary>
	private List<scCameraZone> m_currentCameraZones = new List<scCameraZone>();
	public scCameraZone CurrentCameraZone
	{
		get
		{
			scCameraZone currentZone = null;
			if (m_currentCameraZones.Count>0)
			{
				currentZone = m_currentCameraZones[m_currentCameraZones.Count-1];
			}

			return currentZone;
		}
	}

	/// <summary>
	/// While true, OnDisable keeps this rocket's entry in m_all.
	/// </summary>
	private bool m_tempDisable = false;
	public bool TempDisable
	{
		set
		{
			m_tempDisable = value;
		}
	}

	private Collider m_collider;
	public Collider ShipCollider
	{
		get
		{
			return m_collider;
		}
	}

    public GameObject[] DeathPoints
    {
        get
        {
            return theGravityMovement.CustomDeathPoints;
        }
    }
	/// <summary>
	/// Static map from ship collider to rocket, shared by every instance. OnEnable adds the entry
	/// and OnDisable removes it unless TempDisable is set.
	/// </summary>
	public static Dictionary<Collider, scRocket> m_all = new Dictionary<Collider, scRocket>();

	/// <summary>
	/// Scratch values for AttachToAsteroid and both scale coroutines; each use reads and writes
	/// them with no yield in between.
	/// </summary>
	private Vector3 m_workVector0;
	private Vector3 m_workVector1;
	private Vector3 m_workVector2;
	private Quaternion m_workQuant;
	private Vector2 m_workDeltaVector;
	public GameObject m_defaultModel;
	private ParticleSystem[] m_trailParticles;
	private TrailRenderer[] m_trailRenderers;
	public TrailRenderer[] TrailRenderers
	{
		get
		{
			return m_trailRenderers;
		}
	}
	/// <summary>
	/// Speed read in Awake. Boost doubles from this base rather than from the current speed, and
	/// landing restores it.
	/// </summary>
	private float m_baseSpeed;

	private bool m_boostActive = false;
	public bool BoostActive
	{
		get
		{
			return m_boostActive;
		}
	}

	/// <summary>
	/// The point whose distance to asteroids decides landing; it is the rocket itself unless the
	/// ship model supplies its own attach point.
	/// </summary>
	private GameObject m_attachToAsteroidPositionObject;
	private scAnalyticsLogger m_analyticsLogger;

    public GameObject m_boostEffect;
    public scTrailCustomisation[] m_boostTrails;
    /// <summary>
    /// Free-flight time, summed with scController.DeltaTime and zeroed on each landing;
    /// InLaunchGracePeriod compares it with m_launchedGraceTime.
    /// </summary>
    private float m_launchedTime;
    public GameObject m_shipModel;
    public GameObject m_trail;
    private scRocketCustomisationLinks m_customisationLinker;
    /// <summary>
    /// Makes onGracePeriodEnd fire only once per flight; AttachToAsteroid resets it.
    /// </summary>
    private bool m_hasBroadcastGraceEnd;

    /// <summary>
    /// Order matters here: the gravity component must be fetched before LoadShipCustomisations
    /// writes death points to it, and m_collider only exists after that load.
    /// </summary>
    private void Awake()
    {
        theController = FindObjectOfType<scController>();
		theGravityMovement = GetComponent<scGravityMovement>();
        m_baseSpeed = theGravityMovement.speed;
		m_transform = transform;
		m_attachToAsteroidPositionObject = this.gameObject;

		LoadShipCustomisations();

        m_collider.enabled = true;

		// always load ui scene, as we prob need it.
		GameObject.Instantiate(Resources.Load("UI"));

        // Counts one more attempt at the last played level each time a rocket wakes in any scene
        // other than level select.
        if (SceneManager.GetActiveScene().name != "LevelSelect")
        {
            scController.GameDataInstance.IncrementNumberOfAttemptsBeforeLevelCompleted(scController.GameDataInstance.LastLevelPlayed);
        }
		m_analyticsLogger = FindObjectOfType<scAnalyticsLogger>();

		if(m_analyticsLogger != null && scController.CurrentLevelIsGamePlayLevel() )
		{
			int levelToGrab = theController.getLevel();

			// The event name is built only when the zone mapping contains the last played level.
			// An empty name sends nothing.
			if( scController.m_levelToZoneMapping.Count > 0 )
			{			
				string eventName = string.Empty;
				if( scController.m_levelToZoneMapping.Count > 0 && scController.m_levelToZoneMapping.ContainsKey(scController.GameDataInstance.LastLevelPlayed) )
				eventName = scEndOfRoundScreen.GetAnalyticsEventNameCurrentLevel(levelToGrab, scController.m_levelToZoneMapping[scController.GameDataInstance.LastLevelPlayed] );

				if( !string.IsNullOrEmpty(eventName) )
				{
					// The first-time event is guarded by a profile bool keyed by event name plus
					// label and saved at once, so it is sent once per profile. LevelBegan is sent
					// on every start.
					string profilelabel = eventName + scAnalyticsLogger.EventLable.FirstTimeLevelPlayed.ToString();

					// send firsttime level playedalytics event
					if( !scController.GameDataInstance.GetProfileBool(profilelabel) )
					{
						m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, eventName,scAnalyticsLogger.EventLable.FirstTimeLevelPlayed,0 );
						scController.GameDataInstance.SetProfileBoolAndSave(profilelabel, true);
					}

					m_analyticsLogger.LogEvent(scAnalyticsLogger.EventCategory.LevelStats, eventName, scAnalyticsLogger.EventLable.LevelBegan, 0);

				}

			}

		}

		scController.m_levelStartTime = Time.time;
        // AudioSource volume runs from 0 to 1, so a stored SFXVolume of 7 gives 0.7.
        m_audioSource.volume = scController.GameDataInstance.SFXVolume / 10f;

		// The ship subscribes its own handlers, so zone enter and leave calls made through these
		// delegates keep the zone stack up to date.
		RegisterOnEnterCameraZone(EnterCameraZone);
		RegisterOnLeaveCameraZone(ExitCameraZone);
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Replaces the default model with the prefab named by the selected ship and places it at the
	/// rocket's pose as a child. Its scRocketCustomisationLinks supplies death points, collider,
	/// animators, renderers and an optional attach point.
	/// </summary>
	private void LoadShipCustomisations()
	{

		GameObject.Destroy(m_defaultModel);

		m_shipModel = GameObject.Instantiate(Resources.Load("CustomisationScreen/ShipModels/" + scPlayerCustomisationStorer.m_selectedShipModel)) as GameObject;
		m_shipModel.transform.position = transform.position;
		m_shipModel.transform.rotation = transform.rotation;
		m_shipModel.transform.parent = transform;

		m_customisationLinker = m_shipModel.GetComponent<scRocketCustomisationLinks>();
        theGravityMovement.CustomDeathPoints = m_customisationLinker.m_deathPoints;

        m_collider = m_customisationLinker.m_boxCollider;

		//load trail
		m_trail = GameObject.Instantiate(Resources.Load("CustomisationScreen/Trails/" + scPlayerCustomisationStorer.m_selectedShipTrail)) as GameObject;
		m_trail.transform.position = transform.position;
		m_trail.transform.rotation = transform.rotation;
		m_trail.transform.parent = transform;

		// The full trail lengths are stored in renderer order, so ControlTrailAnimating can grow
		// each renderer back to its own length by index.
		m_trailParticles = m_trail.GetComponentsInChildren<ParticleSystem>();

		m_trailRenderers = m_trail.GetComponentsInChildren<TrailRenderer>();

        for(int i=0; i<m_trailRenderers.Length; i++)
        {
            TrailRenderer trailRenderer = m_trailRenderers[i];

            m_trailTimes.Add(trailRenderer.time);
        }

		for(int i=0; i<m_trailParticles.Length; ++i)
		{
			ParticleSystem particleSystem = m_trailParticles[i];

			// Only particle systems that carry scTrailCustomisation get the per-frame update in
			// LateUpdate.
			scTrailCustomisation trailCustomiser = particleSystem.GetComponent<scTrailCustomisation>();

			if(trailCustomiser != null)
			{
				m_trailCustomisations.Add(trailCustomiser);
			}
		}

		//override attach point position, if necassary per ship
		if(m_customisationLinker.m_customAttachPositionObject != null)
		{
			m_attachToAsteroidPositionObject = m_customisationLinker.m_customAttachPositionObject;
		}

		//attach material
		MeshRenderer rend = m_customisationLinker.m_renderer;
        SkinnedMeshRenderer skinnedRend = m_customisationLinker.m_skinnedMeshRenderer;


        // One material goes to the mesh, skinned and additional renderers. The additional ones are
        // only handled when at least one main renderer exists; otherwise an error is logged and no
        // material is set.
        if (rend != null || skinnedRend != null)
		{
			Material shipMaterial = Resources.Load("CustomisationScreen/Materials/" + scPlayerCustomisationStorer.m_selectedShipMaterial, typeof(Material)) as Material;
			
            if( rend != null )
			rend.material = shipMaterial;

            if (skinnedRend != null)
                skinnedRend.material = shipMaterial;

			if( m_customisationLinker.m_additionalRenderers != null )
			{
				for(int i=0; i<m_customisationLinker.m_additionalRenderers.Length; ++i)
				{
					MeshRenderer additionalRend = m_customisationLinker.m_additionalRenderers[i];

					additionalRend.material = shipMaterial;
				}
			}
		}
		else
		{
			Debug.LogErrorFormat("Error: Ship {0} missing renderer", scPlayerCustomisationStorer.m_selectedShipModel);
		}
	}

	void OnEnable()
    {
        // Awake runs before OnEnable and has set m_collider. The check avoids Dictionary.Add
        // throwing when the collider is already registered.
        if (!m_all.ContainsKey(m_collider))
        {
            m_all.Add(m_collider, this);
        }
    }

    void OnDisable()
    {
        if( m_boostEffect != null )
            m_boostEffect.SetActive(false);

        // With TempDisable set, the collider can still be looked up while the rocket is disabled.
        if (!m_tempDisable)
        {
            m_all.Remove(m_collider);
        }
    }
	// Use this for initialization
	void Start () 
	{
		theCameraScript = Camera.main.GetComponent<scCameraController>();
        m_audioListener = FindObjectOfType<AudioListener>().gameObject;
		if(theCameraScript != null)
		{
			// While a camera controller exists, launching waits until isAttachedControl reads
			// GetCanControl.
			canFire = false;
		}
		if(Camera.main.GetComponent<scPlayerRecorder>())
		{
			theRecorder = Camera.main.GetComponent<scPlayerRecorder>();
			// The recorder starts from the ship's initial pose; launches are added to it later in
			// isAttachedControl.
			theRecorder.setup(transform.position, transform.eulerAngles);
		}
		theInput = Camera.main.GetComponent<scInputHandler>();
		scStartShipAttached start = GetComponent <scStartShipAttached>();
		if(start != null)
		{
			// Runs last, after the camera, recorder and input references are set.
			start.Setup();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
        // Once the level is completed, only the trail animation keeps running.
        if(theController.getLevelCompleted() == false)
        {
            if(!isAttached)
            {
                checkRocketShouldAttachToAsteroid();

                // Checked again because the landing check may have attached the ship this frame;
                // only free flight adds to the grace timer.
                if(!isAttached)
                {
					m_launchedTime += scController.DeltaTime;

					if(!m_hasBroadcastGraceEnd && !InLaunchGracePeriod )
					{
						// Fires once when free-flight time first reaches 0.2 s.
						if (onGracePeriodEnd != null) { onGracePeriodEnd(); }
						m_hasBroadcastGraceEnd = true;
					}
                }
            }
			else if(!disableControlsWhilePaused && !m_disableControls)
            {
                isAttachedControl();
            }
            else if (disableCount < 0.1f)
            {
                disableCount += scController.DeltaTime;
            }
            else
            {
                disableControlsWhilePaused = false;
            }

			// A landing this frame has already cleared isLaunched, so the range check is skipped
			// until the next launch.
			if(isLaunched)
            {
					lauchedControl();
            }
        }

		// Runs even after level completion so that a started trail fade still finishes.
		ControlTrailAnimating();
    }

	/// <summary>
	/// Runs after every Update, so the trail customisations follow the ship's final transform for
	/// the frame.
	/// </summary>
	void LateUpdate()
	{
		ApplyTrailCustomisations();
	}

	private void ApplyTrailCustomisations()
	{
		//update customised trail positions from parent
		for(int i=0; i<m_trailCustomisations.Count; ++i)
		{
			scTrailCustomisation customiser = m_trailCustomisations[i];

			scTrailCustomisationHelper.ApplyTrailFrameCustomiastion(customiser, m_transform);
		}

		// Boost trails are moved only while a boost is active.
		if(m_boostActive)
		{
			for(int i=0; i<m_boostTrails.Length; ++i)
			{
				scTrailCustomisation trailCustomiser = m_boostTrails[i];

				scTrailCustomisationHelper.ApplyTrailFrameCustomiastion(trailCustomiser, m_transform);
			}

		}
	}

	List<scTrailCustomisation> m_trailCustomisations = new List<scTrailCustomisation>();
	PlanetTypeAndChallengeTypeStatMetaData m_workPlanetTypeStatMetaData = new PlanetTypeAndChallengeTypeStatMetaData();

    /// <summary>
    /// Scans scAsteroid.m_all in order and lands on the first active asteroid that is in attach
    /// distance. It skips the asteroid just left and death planets, and the break allows at most
    /// one landing per call.
    /// </summary>
    private void checkRocketShouldAttachToAsteroid()
    {
        for(int i = 0; i < scAsteroid.m_all.Count; ++i)
        {
            scAsteroid testAsteroid = scAsteroid.m_all[i];

            if (testAsteroid != null && testAsteroid.isActiveAndEnabled)
            {
                float rad = testAsteroid.getRadius();
                if (attachedAsteroid != null && testAsteroid == attachedAsteroid)
                {
                    continue;
                }

                if(scGravityHelper.isInAttachDistanceToAsteroid(m_attachToAsteroidPositionObject.transform.position, testAsteroid.transform.position, rad) && testAsteroid.getPlanetType() != PlanetTypesKing.PlanetTypes.DeathPlanet)
                {
					isLaunched = false;

					m_workPlanetTypeStatMetaData.m_planetType = testAsteroid.getPlanetType();
					m_workPlanetTypeStatMetaData.m_planetChallengeType = testAsteroid.m_challengePlanetType;
					scStatEventSystem.StatEventHappened(StatEvent.Landed, m_workPlanetTypeStatMetaData);
                    // Smaller planets wobble more: 2.5 for other sizes, 2.0 for Medium and 1.5 for
                    // Large.
                    float wobbleAmplitude = 2.5f;
                    if (testAsteroid.planetSize == PlanetSizes.Medium)
                    {
                        wobbleAmplitude -= 0.5f;
                    }
                    else if (testAsteroid.planetSize == PlanetSizes.Large)
                    {
                        wobbleAmplitude -= 1;
                    }

                    testAsteroid.DoWobble(theGravityMovement.Direction, wobbleAmplitude);

                    // The attach happens before the satellite switch and level completion, so the
                    // landing delegates fire first.
                    AttachToAsteroid(testAsteroid, rad);
                    if (testAsteroid.getPlanetType() == PlanetTypesKing.PlanetTypes.Satellite)
                    {
                        testAsteroid.GetComponent<scSatellite>().switchState();
                    }
                    if (testAsteroid.getPlanetType() == PlanetTypesKing.PlanetTypes.LevelEndPlanet)
                    {
                        theController.levelCompleted();
                    }
                    break;
                }
            }
        }
    }

    private void AttachToAsteroid(scAsteroid currentAsteroidScript, float rad)
    {
        // Exploding planets get their own landing sound; every other type uses the normal clip.
        if(currentAsteroidScript.getPlanetType() != PlanetTypesKing.PlanetTypes.ExplodingPlanet)
        {
            m_audioSource.clip = m_shipLandPlanetNormal;
        }
        else
        { 
            m_audioSource.clip = m_shipLandPlanetExplode;
        }

        m_audioSource.Play();

        // Landing ends any boost: speed returns to base and the effect is hidden.
        theGravityMovement.speed = m_baseSpeed;
        if( m_boostActive && m_boostEffect != null )
            m_boostEffect.SetActive(false);

        m_boostActive = false;
        theGravityMovement.disableGravityMovement();

        attachedAsteroid = currentAsteroidScript;

        SetIsAttached( true );

        // Gravity keeps ignoring this asteroid after the next launch, until lauchedControl clears
        // it.
        theGravityMovement.setIgnoreAsteroid(attachedAsteroid);

        StartCoroutine(ShipAttachAnimation());

		// Resets the grace timer and its one-shot flag for the next flight.
		m_launchedTime = 0;
		m_hasBroadcastGraceEnd = false;

        //set rotation of ship to be tangent to asteroid
        m_workDeltaVector.x = m_workDeltaVector.y = 0;
        m_workDeltaVector.x = currentAsteroidScript.Transform.position.x - m_transform.position.x;
        m_workDeltaVector.y = currentAsteroidScript.Transform.position.y - m_transform.position.y;
        // The angle in degrees from ship to asteroid centre. With the asteroid directly to the
        // right, delta (1,0) gives 0, the ship is placed at centre minus (1,0)*rad, on the left
        // surface, with z rotation 90.
        float angle = Mathf.Atan2(m_workDeltaVector.y, m_workDeltaVector.x) * 180 / Mathf.PI;
        m_workDeltaVector.Normalize();

        // The ship is put on the asteroid surface on the side it came from, and z is forced to 0.
        m_workVector0.x = currentAsteroidScript.Transform.position.x + -m_workDeltaVector.x * rad;
        m_workVector0.y = currentAsteroidScript.Transform.position.y + -m_workDeltaVector.y * rad;
        m_workVector0.z = 0;
        m_transform.position = m_workVector0;

        m_workVector1.x = m_transform.eulerAngles.x;
        m_workVector1.y = m_transform.eulerAngles.y;
        m_workVector1.z = angle + 90;
        m_transform.eulerAngles = m_workVector1;

        // Rebuilds the rotation from z alone, so any x or y tilt is dropped.
        m_workVector2.x = 0;
        m_workVector2.y = 0;
        m_workVector2.z = m_transform.rotation.eulerAngles.z;
        m_workQuant.eulerAngles = m_workVector2;
        m_transform.rotation = m_workQuant;

        // As a child, the ship moves and turns with the asteroid until launch clears the parent.
        m_transform.parent = attachedAsteroid.Transform;
    }

	/// <summary>
	/// Squash effect: y scale follows 1 - a·sin(t/0.1), with a starting at 0.5 and shrinking by 0.5
	/// per second, so it lasts about 1 s. Once theta passes 0.2 (0.02 s of real time), x follows 1
	/// + b·sin, with b shrinking by 0.8 per second (about 0.625 s). When both reach zero the scale
	/// is reset to 1.
	/// </summary>
	private System.Collections.IEnumerator ShipAttachAnimation()
	{
		float y_time = 0.1f;
		float y_amplitude = 0.5f;
		float y_startTime = Time.realtimeSinceStartup;

		float x_time = 0.1f;
		float x_amplitude = 0.5f;
		float x_startTime = 0;

		bool hasStarted = false;

		while(y_amplitude > 0 || x_amplitude > 0)
		{
			m_workVector0 = m_shipModel.transform.localScale;

			y_amplitude -= 0.5f*Time.deltaTime;

			y_amplitude = Mathf.Max(y_amplitude, 0);

			// Phase uses real time but decay uses Time.deltaTime, so time scale changes how long
			// the effect lasts, not how fast it wobbles.
			float y_theta = (Time.realtimeSinceStartup - y_startTime)/y_time;
			float y_distance = y_amplitude * Mathf.Sin(y_theta);
			
			float y = 1*y_distance;
			
			m_workVector0.y = 1-y;
			
			if(y_theta > 0.2f)
			{
				if(!hasStarted)
				{
					x_startTime = Time.realtimeSinceStartup;
					hasStarted = true;
				}
				
				x_amplitude -= 0.8f*Time.deltaTime;
				
				x_amplitude = Mathf.Max(x_amplitude, 0);
				
				float x_theta = (Time.realtimeSinceStartup - x_startTime)/x_time;
				float x_distance = x_amplitude * Mathf.Sin(x_theta);
				
				float x = 1*x_distance;
				
				m_workVector0.x = 1+x;
			}
			
			m_shipModel.transform.localScale = m_workVector0;
			
			yield return new WaitForEndOfFrame();
		}
		
		m_workVector0 = m_shipModel.transform.localScale;
		m_workVector0.x = m_workVector0.y = m_workVector0.z = 1;
		m_shipModel.transform.localScale = m_workVector0;
	}

	/// <summary>
	/// Stretch effect: y scale follows 1 + a·sin(t/0.15), with a starting at 0.5 and shrinking by
	/// 0.85 per second, so it lasts about 0.59 s, after which the scale is reset to 1.
	/// </summary>
	private System.Collections.IEnumerator ShipLaunchAnimation()
	{
		float y_time = 0.15f;
		float y_amplitude = 0.5f;
		float y_startTime = Time.realtimeSinceStartup;
		
		while(y_amplitude > 0)
		{
			m_workVector0 = m_shipModel.transform.localScale;
			
			y_amplitude -= 0.85f*Time.deltaTime;
			
			y_amplitude = Mathf.Max(y_amplitude, 0);
			
			float y_theta = (Time.realtimeSinceStartup - y_startTime)/y_time;
			float y_distance = y_amplitude * Mathf.Sin(y_theta);
			
			float y = 1*y_distance;
			
			m_workVector0.y = 1+y;
			
			m_shipModel.transform.localScale = m_workVector0;
			
			yield return new WaitForEndOfFrame();
		}

		m_workVector0 = m_shipModel.transform.localScale;
		m_workVector0.x = m_workVector0.y = m_workVector0.z = 1;
		m_shipModel.transform.localScale = m_workVector0;
	}

    private void isAttachedControl()
    {
		if (theCameraScript != null)
		{
			canFire = theCameraScript.GetCanControl();
		}
        // Holding a touch pauses the asteroid's rotation; letting go resumes it.
        if (theInput.getScreenIsTouched())
        {
            if (attachedAsteroid != null)
            {
                attachedAsteroid.RotateComponent.setPause(true);
            }
        }
        else if (attachedAsteroid != null)
        {
            attachedAsteroid.RotateComponent.setPause(false);
        }
		
        // A release launches only when no cancel is pending and control is allowed. Detaching
        // fires the delegates and turns the trails back on before gravity movement resumes.
        if (theInput.getTouchedReleased() && !launchCanceled && canFire)
        {
            m_audioSource.clip = m_shipLaunchSFX;
            m_audioSource.Play();

            currentLaunchCount++;

			scStatEventSystem.StatEventHappened(StatEvent.Launched, null);

			SetIsAttached(false);

			StartCoroutine(ShipLaunchAnimation());


			isLaunched = true;
            theGravityMovement.enableGravityMovement();
         
			//when we launch, fully discennect the rocket from the planet it was attached to, so
			//it does not move too
			m_transform.parent = null;

            // The launch is recorded with world pose and the time field.
            if(theRecorder != null)
            {
                theRecorder.addLaunch(m_transform.position, m_transform.eulerAngles, time);
            }

			// The parent has just been cleared, so this comes down to the planet-type test:
			// leaving an exploding planet destroys it.
			if( m_transform.parent != attachedAsteroid.transform && attachedAsteroid.getPlanetType() == PlanetTypesKing.PlanetTypes.ExplodingPlanet)
			{
				attachedAsteroid.ExplodingPlanetComponent.doDestroy();
			}
        }
        // Cleared on every attached frame, so a cancel blocks at most one release.
        launchCanceled = false;
    }
    /// <summary>
    /// After launch, the planet left behind stays ignored until the ship is farther than
    /// max(gravityRange, radius + 0.3) from it. For example, radius 1 with gravityRange 0.8 gives
    /// 1.3, while gravityRange 3 gives 3. Clearing the asteroid also lets the ship land on it
    /// again.
    /// </summary>
    private void lauchedControl()
    {
		if (attachedAsteroid!=null)
		{
			float ignoreExtra = 0.3f;

			float requiredMinBaseDist = attachedAsteroid.getRadius() + ignoreExtra;

			scOrbit orbit = attachedAsteroid.OrbitComponent;
			float rangeFromPlanetToIgnore = attachedAsteroid.gravityRange > requiredMinBaseDist ?  attachedAsteroid.gravityRange : requiredMinBaseDist;

			if(orbit == null)
			{
				if (Vector3.Distance(m_transform.position, attachedAsteroid.Transform.position) > rangeFromPlanetToIgnore)
				{
					attachedAsteroid = null;
					theGravityMovement.setIgnoreAsteroid(attachedAsteroid);
				}
            }
            else
            {
					// For an orbiting planet, distance is measured to its position plus
					// orbit.FrameShift().
					if (Vector3.Distance(m_transform.position, attachedAsteroid.Transform.position + orbit.FrameShift()) > rangeFromPlanetToIgnore)
					{
						attachedAsteroid = null;
						theGravityMovement.setIgnoreAsteroid(attachedAsteroid);
					}
            }
		}
    }

	/// <summary>
	/// Particles play or stop. Renderers are switched too, and cleared when turned off, unless
	/// keepTrailRendererOn is set. On landing SetIsAttached passes (false, true), so renderers stay
	/// on for the shrink fade.
	/// </summary>
	public void SetTrailActive(bool active, bool keepTrailRendererOn = false)
	{
		for(int i=0; i<m_trailParticles.Length; ++i)
		{
			ParticleSystem p = m_trailParticles[i];

			if(active)
			{
				p.Play();
			}
			else
			{
				p.Stop();
			}
		}

		if(!keepTrailRendererOn)
		{
			for(int i=0; i<m_trailRenderers.Length; i++)
			{
				TrailRenderer t = m_trailRenderers[i];

				t.enabled = active;

				if(!active)
				{
					t.Clear();
				}
			}
		}
    }

    /// <summary>
    /// Full trail lengths by renderer index; LoadShipCustomisations fills this, and
    /// FadeTrailRendererInOut refills it only if it is empty.
    /// </summary>
    List<float> m_trailTimes = new List<float>();

    /// <summary>
    /// Only starts the fade; ControlTrailAnimating does the work each frame. Shrink is true on
    /// landing.
    /// </summary>
    private void FadeTrailRendererInOut(bool shrink)
    {
        if(m_trailTimes.Count == 0)
        {
            for (int i = 0; i < m_trailRenderers.Length; i++)
            {
                TrailRenderer t = m_trailRenderers[i];

                m_trailTimes.Add(t.time);
            }
        }

        m_trailShrink = shrink;
        m_currentlyTrailAnimating = true;
    }

    private bool m_trailShrink = false;

    private bool m_currentlyTrailAnimating = false;
    /// <summary>
    /// Moves each renderer's time by one unit per second toward 0 or its stored length, clamping at
    /// the end. For example, a 0.5 s trail shrinks to 0 in about 0.5 s. Animation stops on the
    /// first frame in which no renderer changed.
    /// </summary>
    private void ControlTrailAnimating()
    {
        bool finishedAnimating = true;

        if (m_currentlyTrailAnimating)
        {
            int index = 0;

            for (int i = 0; i < m_trailRenderers.Length; i++)
            {
                TrailRenderer t = m_trailRenderers[i];

                if (m_trailShrink)
                {
                    if (t.time > 0)
                    {
                        t.time -= 1*scController.DeltaTime;

                        finishedAnimating = false;
                    }
                    else
                    {
                        t.time = 0;
                    }
                }
                else
                {
                    if (t.time < m_trailTimes[index])
                    {
                        t.time += 1 * scController.DeltaTime;

                        finishedAnimating = false;
                    }
                    else
                    {
                        t.time = m_trailTimes[index];
                    }
                }

                index++;
            }
        }

        if(finishedAnimating)
        {
            m_currentlyTrailAnimating = false;
        }
    }

    public bool getIsAttached()
    {
        return isAttached;
    }

    /// <summary>
    /// Doubles from the base speed, so repeated boosts do not stack; the next landing undoes it.
    /// </summary>
    public void Boost()
    {
        theGravityMovement.speed = m_baseSpeed * 2;
        m_boostActive = true;

        if (m_boostEffect != null)
            m_boostEffect.SetActive(true);
    }

    /// <summary>
    /// Attaches without sound, animation, wobble, repositioning or parenting, but still fires the
    /// attach delegates and stops gravity.
    /// </summary>
    public void SetAttached(scAsteroid _attachedAsteroid)
    {
        attachedAsteroid = _attachedAsteroid;

        SetIsAttached( true );

        theGravityMovement.disableGravityMovement();
    }

    List<scCameraZone> m_previousCameraZones = new List<scCameraZone>();

    /// <summary>
    /// Callers set attachedAsteroid first, so the attach delegate receives the new asteroid. The
    /// detach delegate fires while the old asteroid is still stored.
    /// </summary>
    private void SetIsAttached( bool val )
    {
        isAttached = val;

        SetTrailActive(!val, val);

        FadeTrailRendererInOut(val);

        //turn off animators on ship, until we leave orbit
        for(int i=0; i<m_customisationLinker.m_animators.Length; i++)
        {
            Animator anim = m_customisationLinker.m_animators[i];

            // Ship animators run only while the ship is detached.
            anim.enabled = !val;
        }

        if (isAttached)
        {
            if (onAttachToPlanet != null) onAttachToPlanet(attachedAsteroid);
        }
        else
        {
            if (onDetachFromPlanet != null) onDetachFromPlanet();
        }
    }

    /// <summary>
    /// Delegates are added to a multicast chain, so registering the same handler twice calls it
    /// twice.
    /// </summary>
    public void RegisterAttachedDelegate(OnAttachedToPlanet del)
    {
        onAttachToPlanet += del;
    }

    public void RegisterDetachDelegate(OnDetachFromPlanet del)
    {
        onDetachFromPlanet += del;
    }

    public void RegisterOnEnterCameraZone(OnEnterCameraZone del)
    {
        onEnterCameraZone += del;
    }

    public void RegisterOnLeaveCameraZone(OnLeaveCameraZone del)
    {
        onLeaveCameraZone += del;
    }

    public void RegisterOnGracePeriodEnd(OnGracePeriodEnd del)
    {
        onGracePeriodEnd += del;
    }

    /// <summary>
    /// These fields are public, so assigning one directly replaces every handler registered through
    /// the methods above.
    /// </summary>
    public OnAttachedToPlanet onAttachToPlanet;
    public OnDetachFromPlanet onDetachFromPlanet;
    public OnEnterCameraZone onEnterCameraZone;
    public OnLeaveCameraZone onLeaveCameraZone;
    public OnGracePeriodEnd onGracePeriodEnd;

	private float m_launchedGraceTime = 0.2f;

	public bool InLaunchGracePeriod
	{
		get
		{
			// Holds for the first 0.2 s of free flight after each landing; at level start the
			// timer is 0, so it also covers the first 0.2 s.
			return !isAttached && m_launchedTime < m_launchedGraceTime;
		}
	}

	public void EnterCameraZone(scCameraZone cameraZone)
	{
		// No duplicates are kept; entering a zone already in the list moves it to the end, making
		// it current.
		if (!m_currentCameraZones.Contains(cameraZone))
		{
			m_currentCameraZones.Add(cameraZone);
		}
		else
		{
			// otherwise move to back of list
			m_currentCameraZones.Remove(cameraZone);
			m_currentCameraZones.Add(cameraZone);
		}
	}

	public void ExitCameraZone(scCameraZone cameraZone)
	{
		// With no duplicates, this removes the zone outright, and the previous entry becomes
		// current.
		m_currentCameraZones.Remove(cameraZone);
    }

	public scAsteroid getAttachedAsteroid()
	{
		return attachedAsteroid;
	}
	public void clearAttachedAsteroid()
	{
		attachedAsteroid = null;
	}

	public void cancelLaunch()
	{
		launchCanceled = true;
	}

	public bool GetLaunchCanceled()
	{
		return launchCanceled;
	}

	public bool isDead()
	{
        return theController.getIsDead();
	}

    /// <summary>
    /// Disabling this component stops Update and LateUpdate, and triggers OnDisable, which hides
    /// the boost effect and removes the m_all entry unless TempDisable is set.
    /// </summary>
    public void Death()
    {
        if(m_audioListener != null)
            m_audioListener.transform.parent = null; // SFX needs to play until the end
        this.enabled = false;

		m_shipModel.SetActive(false);
		m_trail.SetActive(false);

        theGravityMovement.enabled = false;
    }

    /// <summary>
    /// Undoes Death's changes to the listener, model, trail and gravity, but does not re-enable
    /// this component.
    /// </summary>
    public void OnResurrectForRewind()
    {
        m_audioListener.transform.position = m_transform.position;
        m_audioListener.transform.parent = m_transform;
		m_shipModel.SetActive(true);
		m_trail.SetActive(true);
        theGravityMovement.enabled = true;

    }

    private TransformData m_startPosition;
    private scAsteroid m_previousAsteroid;
    private int m_previousLives;

    /// <summary>
    /// Position and scale come from the snapshot, and the gravity component's positions are synced
    /// to it. A snapshot taken while attached runs the full AttachToAsteroid again, including its
    /// sound, animation and delegates. Rotation is restored only through that attach.
    /// </summary>
    public void Restore()
    {
        // Set directly so that no detach delegate or trail change fires before any reattach.
        isAttached = false;

        m_transform.position = m_startPosition.position;
        m_transform.localScale = m_startPosition.localScale;

        // Writes the lives value back into shared game data, not just into this rocket.
        scController.GameDataInstance.TotalLives = m_previousLives;

        attachedAsteroid = null;
        theGravityMovement.setIgnoreAsteroid(attachedAsteroid);
        theGravityMovement.setLogicalPosition(m_transform.position);
        theGravityMovement.setLastPos(m_transform.position);
        theGravityMovement.setVisiblePosition(m_transform.position);

        if(m_previousAsteroid != null)
            AttachToAsteroid(m_previousAsteroid, m_previousAsteroid.getRadius());

        m_currentCameraZones.Clear();

        for (int i = 0; i < m_previousCameraZones.Count; i++)
        {
            var cameraZone = m_previousCameraZones[i];

            m_currentCameraZones.Add(cameraZone);
        }

        // Cleared last so lauchedControl does not run until the next launch.
        isLaunched = false;
    }

    public void RestoreAfterRocketRestore()
    {

    }

    /// <summary>
    /// Snapshots pose, attached asteroid, lives and camera zones for Restore.
    /// </summary>
    public void Record()
    {
        m_startPosition = TransformUtils.Clone(m_transform);
        m_previousAsteroid = attachedAsteroid;
        m_previousLives = scController.GameDataInstance.TotalLives;

        // The zones are copied one by one, so later changes to the live list do not change the
        // snapshot.
        m_previousCameraZones.Clear();

        for( int i=0; i<m_currentCameraZones.Count; ++i)
        {
            scCameraZone cameraZone = m_currentCameraZones[i];

            m_previousCameraZones.Add(cameraZone);
        }
    }
}
