// The level scenes and BonusGame0, as the Unity editor's scene files would hold them. Every level scene
// named in Resources/Levels/*.json gets one simple layout (the rocket on a turning start planet, a plain
// planet straight above it, the level-end planet to the right of that one); a few scenes add what their
// level is about. Nothing of the game's logic is here: objects, components and inspector fields only.
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public static class LevelScenes
{
    // The layout, in world units (the camera looks down z from -60). The rocket sits on top of the start
    // planet, facing up; the start planet turns slowly anticlockwise, so a launch in the first two
    // seconds or so goes up to the plain planet (its gravity catches the ship within about 20 degrees). The ship lands on the plain planet's underside facing down; a quarter turn
    // (the plain planet turns anticlockwise too) aims it right, at the level-end planet.
    public static readonly Vector3 StartPlanetPos = new Vector3(0f, 0f, 0f);
    public static readonly Vector3 PlainPlanetPos = new Vector3(0f, 9f, 0f);
    public static readonly Vector3 EndPlanetPos = new Vector3(9f, 9f, 0f);
    public static readonly Vector3 DeathPlanetPos = new Vector3(-6f, 6f, 0f);
    public const float PlanetRadius = 1.5f;
    public static readonly Vector3 ItemPickupPos = new Vector3(1f, 5.2f, 0f);
    public static readonly Vector3 PowerupPickupPos = new Vector3(-1f, 5.5f, 0f);
    public static readonly Vector3 LivesPickupPos = new Vector3(5f, 10.5f, 0f);

    public static void Register()
    {
        // Each level scene of the zones' level files, with its challenge (empty for none).
        foreach (JSONNode level in SceneKit.LevelEntries())
        {
            string scene = level["LevelScene"];
            string challenge = (string)level["Challenge"] ?? "";
            EngineHost.RegisterScene(scene, () => BuildLevel(scene, challenge));
        }
        EngineHost.RegisterScene("BonusGame0", BuildBonusGame);
        LevelPrefabs.Register();
    }

    static void BuildLevel(string scene, string challenge)
    {
        BuildCommon();
        Planet("StartPlanet", StartPlanetPos, PlanetRadius, 3.5f, PlanetSizes.Medium, PlanetTypesKing.PlanetTypes.Normal, 8f);
        scAsteroid plain = Planet("Planet", PlainPlanetPos, PlanetRadius, 6f, PlanetSizes.Medium, PlanetTypesKing.PlanetTypes.Normal, 45f);
        Planet("EndPlanet", EndPlanetPos, 2f, 5f, PlanetSizes.Large, PlanetTypesKing.PlanetTypes.LevelEndPlanet, 30f);
        Rocket(StartPlanetPos + new Vector3(0f, PlanetRadius, 0f));

        if (!string.IsNullOrEmpty(challenge)) plain.m_challengePlanetType = challenge;

        switch (scene)
        {
            case "LevelDeathScene":
                // Up and left of the start planet: the ship points at it after five to seven seconds of turning.
                scAsteroid death = Planet("DeathPlanet", DeathPlanetPos, 1.2f, 3f, PlanetSizes.Small, PlanetTypesKing.PlanetTypes.DeathPlanet, 0f);
                death.GetComponent<SphereCollider>().isTrigger = true;
                break;
            case "LevelBoostTutorialScene":
                SceneKit.Make("BoostTutorial", null, typeof(scBoostTutorialController));
                break;
            case "LevelLaserScene":
                // Always on, pointing left at the plain planet (its beam ends on the planet's right side).
                Laser("Laser", new Vector3(6f, 9f, 0f), 90f, false);
                // On and off, pointing left into empty space (its beam is the full length).
                Laser("OnOffLaser", new Vector3(-4f, 0f, 0f), 90f, true);
                break;
        }
    }

    // What every level scene holds besides its planets and rocket.
    static void BuildCommon()
    {
        SceneKit.Make("Controller", null, typeof(scController), typeof(AudioSource));

        GameObject fade = SceneKit.Make("CameraFade", null, typeof(Image), typeof(Animator));
        GameObject flash = SceneKit.Make("ScreenFlash", null, typeof(Image), typeof(Animator), typeof(scScreenFlash));
        flash.GetComponent<Animator>().enabled = false;

        GameObject camera = SceneKit.Make("Main Camera", null, typeof(Camera), typeof(scInputHandler), typeof(scPlayerRecorder));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -60f);
        camera.AddComponent<scCameraController>().m_cameraTransitionAnimator = fade.GetComponent<Animator>();

        GameObject uiAudio = SceneKit.Make("UIAudio", null, typeof(AudioSource));
        scUIAudio audio = uiAudio.AddComponent<scUIAudio>();
        audio.m_audioSource = uiAudio.GetComponent<AudioSource>();
        SceneKit.FillComponent(audio);

        SceneKit.Make("Purchaser", null, typeof(scPurchaser));
        SceneKit.Make("Ads", null, typeof(scFyberImplementation));
        SceneKit.Make("Analytics", null, typeof(scAnalyticsLogger));
        SceneKit.Make("RewindManager", null, typeof(scRewindManager));
    }

    // A planet: turning (scVisualRotate, degrees per second anticlockwise) and with a collider the
    // size of its surface, as lasers and the crash need.
    public static scAsteroid Planet(string name, Vector3 position, float radius, float gravityRange, PlanetSizes size,
        PlanetTypesKing.PlanetTypes type, float turning)
    {
        GameObject go = SceneKit.Make(name, null, typeof(MeshRenderer));
        go.transform.position = position;
        go.AddComponent<scVisualRotate>().m_rotationSpeed = turning;
        go.AddComponent<SphereCollider>().radius = radius;
        scAsteroid asteroid = go.AddComponent<scAsteroid>();
        asteroid.radius = radius;
        asteroid.gravityRange = gravityRange;
        asteroid.planetSize = size;
        asteroid.planetType = type;
        return asteroid;
    }

    // The rocket, tagged "Rocket", facing up. The AudioListener is on a child of the rocket: the rocket
    // unparents it on death and parents it back on a rewind, so that the sounds follow the ship.
    public static scRocket Rocket(Vector3 position)
    {
        GameObject go = SceneKit.Make("Rocket", null, typeof(AudioSource), typeof(scGravityMovement), typeof(scStartShipAttached));
        go.tag = "Rocket";
        go.transform.position = position;
        SceneKit.Make("AudioListener", go.transform, typeof(AudioListener));

        scRocket rocket = go.AddComponent<scRocket>();
        rocket.m_audioSource = go.GetComponent<AudioSource>();
        rocket.m_shipLaunchSFX = Clip("SFX_ShipLaunch");
        rocket.m_shipLandPlanetNormal = Clip("SFX_ShipLandPlanet");
        rocket.m_shipLandPlanetExplode = Clip("SFX_ShipLandPlanetExplode");
        rocket.m_defaultModel = SceneKit.Make("DefaultModel", go.transform);
        rocket.m_boostEffect = SceneKit.Make("BoostEffect", go.transform);
        rocket.m_boostEffect.SetActive(false);
        rocket.m_boostTrails = new[] { SceneKit.Add<scTrailCustomisation>("BoostTrail", go.transform) };
        return rocket;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    // A laser: its beam and impact are children; the rotor that spins is a child too, so its turning
    // does not turn the beam. rotation is the laser's z angle (90 points its beam left).
    static scLazer Laser(string name, Vector3 position, float rotation, bool onOff)
    {
        GameObject go = SceneKit.Make(name, null);
        go.transform.position = position;
        go.transform.eulerAngles = new Vector3(0f, 0f, rotation);

        scLazer laser = go.AddComponent<scLazer>();
        laser.m_lazerBeam = SceneKit.Make("Beam", go.transform, typeof(MeshRenderer));
        laser.m_lazerImplactParticle = SceneKit.Make("Impact", go.transform, typeof(ParticleSystem));
        laser.m_suckParticle = SceneKit.Make("Suck", go.transform, typeof(ParticleSystem));
        laser.m_glowAnimator = SceneKit.Add<Animator>("Glow", go.transform);
        laser.m_visualRotate = SceneKit.Add<scVisualRotate>("Rotor", go.transform);
        laser.m_visualRotate.m_rotationSpeed = 360f;
        if (onOff)
        {
            laser.m_onOffLazer = true;
            laser.m_onTime = 3f;
            laser.m_offTime = 3f;
            laser.m_startDelay = 1f;
        }
        return laser;
    }

    // The bonus game: the same planets, with pickups on the way (an item and a power-up only on the way up
    // to the plain planet, lives on the way from it to the level-end planet), out of reach of the ship
    // where it starts and lands, and the end-of-bonus-game screen.
    static void BuildBonusGame()
    {
        BuildCommon();
        Planet("StartPlanet", StartPlanetPos, PlanetRadius, 3.5f, PlanetSizes.Medium, PlanetTypesKing.PlanetTypes.Normal, 8f);
        Planet("Planet", PlainPlanetPos, PlanetRadius, 6f, PlanetSizes.Medium, PlanetTypesKing.PlanetTypes.Normal, 45f);
        Planet("EndPlanet", EndPlanetPos, 2f, 5f, PlanetSizes.Large, PlanetTypesKing.PlanetTypes.LevelEndPlanet, 30f);
        Rocket(StartPlanetPos + new Vector3(0f, PlanetRadius, 0f));

        Pickup("ItemPickup", ItemPickupPos, false, false);
        Pickup("PowerupPickup", PowerupPickupPos, true, false);
        Pickup("LivesPickup", LivesPickupPos, false, true);

        GameObject endGo = SceneKit.Make("EndOfBonusGame", null);
        scEndOfBonusGame end = endGo.AddComponent<scEndOfBonusGame>();
        end.m_endScreen = SceneKit.Make("EndScreen", endGo.transform);
        end.m_itemsText = SceneKit.Label("ItemsCollected", end.m_endScreen.transform);
        end.m_powerupsText = SceneKit.Label("PowerupsCollected", end.m_endScreen.transform);
        end.m_livesText = SceneKit.Label("LivesCollected", end.m_endScreen.transform);
    }

    // What "show" prints of a level, since nothing renders here: the rocket (where, facing, landed on
    // what, its sound, its ship, trail and colour), the camera, each planet's turn, each formatted
    // label and each laser's beam.
    public static void Show(System.IO.TextWriter output)
    {
        scRocket rocket = Object.FindObjectOfType<scRocket>();
        if (rocket != null)
        {
            scAsteroid on = rocket.getAttachedAsteroid();
            output.WriteLine("rocket: at " + Xy(rocket.transform.position) + " facing " + Xy(rocket.transform.up)
                + (rocket.getIsAttached() && on != null ? " landed on " + on.name : " flying") + (rocket.BoostActive ? " boosting" : "")
                + ", sound " + (rocket.m_audioSource.clip == null ? "none" : rocket.m_audioSource.clip.name)
                + (rocket.m_audioSource.isPlaying ? " playing" : "")
                + ", ship " + rocket.m_shipModel.name.Replace("(Clone)", "") + ", trail " + rocket.m_trail.name.Replace("(Clone)", "")
                + ", colour " + rocket.m_shipModel.GetComponent<scRocketCustomisationLinks>().m_renderer.material.name);
        }
        scTrajectoryPredictor predictor = Object.FindObjectOfType<scTrajectoryPredictor>();
        LineRenderer path = predictor == null ? null : predictor.GetComponent<LineRenderer>();
        if (path != null && path.enabled && path.positionCount > 0)
            output.WriteLine("predicted path: " + path.positionCount + " points, ends at " + Xy(path.GetPosition(path.positionCount - 1)));
        if (Camera.main != null) output.WriteLine("camera: at " + Xy(Camera.main.transform.position) + " z " + F(Camera.main.transform.position.z, "0.0"));
        foreach (scAsteroid planet in Object.FindObjectsOfType<scAsteroid>())
            output.WriteLine("planet " + planet.name + ": at " + Xy(planet.transform.position) + " turned " + F(planet.transform.eulerAngles.z, "0") + " deg");
        foreach (scUnlockCollectable pickup in Object.FindObjectsOfType<scUnlockCollectable>())
            output.WriteLine("pickup " + pickup.name + ": at " + Xy(pickup.transform.position) + PickupModel(pickup));
        foreach (Text label in Object.FindObjectsOfType<Text>())
        {
            // The formatter sits on the label itself (a pack's title) or on its parent (a level's number).
            UI_AutoTextFormatter formatter = label.GetComponent<UI_AutoTextFormatter>();
            if (formatter == null && label.transform.parent != null) formatter = label.transform.parent.GetComponent<UI_AutoTextFormatter>();
            if (formatter != null)
                output.WriteLine("formatted label " + label.transform.parent.name + "/" + label.name + ": " + label.text + ", x " + F(label.transform.localPosition.x, "0.0")
                    + (formatter.enabled ? "" : ", formatter off"));
        }
        foreach (scLazer laser in Object.FindObjectsOfType<scLazer>())
            output.WriteLine("laser " + laser.name + ": " + (laser.m_lazerOn ? "on" : "off") + ", beam " + F(laser.m_lazerBeam.transform.localScale.y, "0.00")
                + (laser.m_lazerImplactParticle.activeInHierarchy ? ", impact at " + Xy(laser.m_lazerImplactParticle.transform.position) : ", no impact")
                + ", rotor " + F(laser.m_visualRotate.m_rotationSpeed, "0") + " deg/s" + (laser.m_glowAnimator.currentState != null ? ", glow " + laser.m_glowAnimator.currentState : ""));
    }

    // The model a pickup shows (the copy it made of one of its models), which tells what it gives.
    static string PickupModel(scUnlockCollectable pickup)
    {
        foreach (Transform child in pickup.transform)
            if (child.name.EndsWith("(Clone)")) return ", shows " + child.name.Replace("(Clone)", "");
        return "";
    }

    static string F(float value, string format)
    {
        return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
    }

    static string Xy(Vector3 v)
    {
        return "(" + F(v.x, "0.00") + ", " + F(v.y, "0.00") + ")";
    }

    static scUnlockCollectable Pickup(string name, Vector3 position, bool powerupOnly, bool lives)
    {
        GameObject go = SceneKit.Make(name, null, typeof(MeshRenderer));
        go.transform.position = position;
        SphereCollider trigger = go.AddComponent<SphereCollider>();
        trigger.radius = 0.5f;
        trigger.isTrigger = true;

        scUnlockCollectable pickup = go.AddComponent<scUnlockCollectable>();
        pickup.m_powerupOnly = powerupOnly;
        pickup.m_lives = lives;
        pickup.m_meshRenderer = go.GetComponent<MeshRenderer>();
        // The models it shows are placeholders, kept inactive as prefab-like templates it copies.
        GameObject models = SceneKit.Make("Models", go.transform);
        models.SetActive(false);
        pickup.m_shipModel = SceneKit.Make("ShipModel", models.transform, typeof(MeshRenderer));
        pickup.m_trailModel = SceneKit.Make("TrailModel", models.transform, typeof(MeshRenderer));
        pickup.m_colorModel = SceneKit.Make("ColorModel", models.transform, typeof(MeshRenderer));
        pickup.m_powerupModel = SceneKit.Make("PowerupModel", models.transform, typeof(MeshRenderer));
        pickup.m_livesModel = SceneKit.Make("LivesModel", models.transform, typeof(MeshRenderer));
        return pickup;
    }
}
