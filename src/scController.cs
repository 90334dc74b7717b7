using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// The persistent singleton: it stays one object across scene loads, and its statics hold the save
/// data, the level order and level data of the zone being played and the scene-to-zone mapping.
/// Every scene holds one; a second one switches itself off and is destroyed. The state of the level
/// being played is static too, so a caller that found the doomed duplicate in the frame of a load
/// still reads and writes the one state.
/// </summary>
public class scController : MonoBehaviour
{
    public const string BUNDLE_ID = "com.example.spacegame.";
    public const float TARGET_SCREEN_HEIGHT = 1080f;

    public const int LIFE_START_AMOUNT = 5;
    public const int LIFE_RECHARGE_AMOUNT = 5;
    /// <summary>
    /// Seconds after LIVES_EMPTY_TIME until the lives are refilled.
    /// </summary>
    public const int LIFE_RECHARGE_TIME = 1200;

    /// <summary>
    /// A setting of the build: true plays without lives.
    /// </summary>
    public static bool BypassLifeSystem = false;

    public static bool Paused = false;
    public static float m_levelStartTime;

    /// <summary>
    /// Set by the level's "level select" button; the zone select reads it when LevelSelect loads to
    /// open the level select of LastSelectedZoneOnMenu (a 0-based zone index).
    /// </summary>
    public static bool GoToLevelSelectOnLoad { get; set; }
    public static int LastSelectedZoneOnMenu { get; set; }

    private static scController m_instance;
    private static scGameData m_gameData;
    private static Dictionary<string, int> m_levelToZone;
    private static List<string> m_levelOrder = new List<string>();
    private static Dictionary<string, scJSONLevelData> m_levelData = new Dictionary<string, scJSONLevelData>();
    private static int m_level;

    private static bool m_isDead;
    private static bool m_levelCompleted;
    private static bool m_levelChangeRequested;
    private static bool m_superTrajectoryPredictorActivated;

    private static scRocket m_rocket;
    private AudioSource m_musicSource;
    private Coroutine m_musicFade;

    /// <summary>
    /// Scales time for the game's own movement: 0 while Paused.
    /// </summary>
    public static float DeltaTime
    {
        get { return Paused ? 0f : Time.deltaTime; }
    }

    /// <summary>
    /// The save data, loaded from file on first use, with a scZoneData for each zone of Zones.json.
    /// </summary>
    public static scGameData GameDataInstance
    {
        get
        {
            //--A deleted save (the menu's DeleteDataPressed) is loaded afresh at its next use: a new player
            if (m_gameData == null || scProfileData.DataDeleted)
            {
                m_gameData = scGameData.LoadGameDataFromFile();

                TextAsset zonesFile = (TextAsset)Resources.Load("Zones");
                JSONArray zones = JSON.Parse(zonesFile.text)["Zones"].AsArray;
                for (int i = 0; i < zones.Count; i++)
                {
                    JSONNode node = zones[i];
                    scZoneData zone = new scZoneData();
                    zone.ZoneSaveID = int.Parse(node["ZoneSaveID"]);
                    zone.ZoneNumber = int.Parse(node["ZoneNumber"]);
                    zone.JsonLevelFile = node["ZoneJson"];
                    zone.RequiredStarCount = int.Parse(node["RequiredStarCount"]);
                    zone.ZoneLockedFromBuild = bool.Parse(node["ZoneLockedFromBuild"]);
                    zone.ZoneUnlocked = m_gameData.GetZoneUnlocked(zone.ZoneSaveID);
                    m_gameData.AddZoneData(zone);
                }
                scPlayerCustomisationStorer.LoadSaveData();
            }
            return m_gameData;
        }
    }

    /// <summary>
    /// Each level scene of the zones' level files to its zone's ZoneNumber.
    /// </summary>
    public static Dictionary<string, int> m_levelToZoneMapping
    {
        get
        {
            if (m_levelToZone == null)
            {
                m_levelToZone = new Dictionary<string, int>();
                foreach (scZoneData zone in GameDataInstance.GetAllZoneData())
                {
                    foreach (string scene in scGlobalMenuController.GetLevelOrderForZone(zone.JsonLevelFile))
                    {
                        m_levelToZone[scene] = zone.ZoneNumber;
                    }
                }
            }
            return m_levelToZone;
        }
    }

    public static int LevelNum
    {
        get { return m_level; }
    }

    public bool SuperTrajectoryPredictorActivated
    {
        get { return m_superTrajectoryPredictorActivated; }
        set { m_superTrajectoryPredictorActivated = value; }
    }

    void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            // Switched off at once so FindObjectOfType finds the persistent one from now on.
            gameObject.SetActive(false);
            Destroy(gameObject);
            return;
        }

        m_instance = this;
        DontDestroyOnLoad(gameObject);

        m_musicSource = GetComponent<AudioSource>();
        if (m_musicSource == null)
        {
            m_musicSource = gameObject.AddComponent<AudioSource>();
        }

        SceneManager.sceneLoaded += OnSceneLoaded;
        OnSceneStart();
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    /// <summary>
    /// The life refill: once lives are 0 and LIFE_RECHARGE_TIME seconds have passed since
    /// LIVES_EMPTY_TIME, LIFE_RECHARGE_AMOUNT lives are given back (the setter saves them).
    /// </summary>
    void Update()
    {
        scGameData gameData = GameDataInstance;
        if (gameData.TotalLives <= 0 &&
            DateTime.Now >= gameData.GetProfileDateTime(scGameData.LIVES_EMPTY_TIME).AddSeconds(LIFE_RECHARGE_TIME))
        {
            gameData.TotalLives += LIFE_RECHARGE_AMOUNT;
        }
    }

    private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        OnSceneStart();
    }

    /// <summary>
    /// A new scene starts a new attempt. A level scene, however it was reached (the menu, the next
    /// level, a restart, or loaded directly), becomes the current level: its zone's order is
    /// loaded when the order held is another zone's, and its music plays.
    /// </summary>
    private void OnSceneStart()
    {
        m_isDead = false;
        m_levelCompleted = false;
        m_levelChangeRequested = false;
        Paused = false;

        string scene = SceneManager.GetActiveScene().name;
        if (!m_levelToZoneMapping.ContainsKey(scene))
        {
            return;
        }

        scZoneData zone = null;
        foreach (scZoneData zoneData in GameDataInstance.GetAllZoneData())
        {
            if (zoneData.ZoneNumber == m_levelToZoneMapping[scene])
            {
                zone = zoneData;
                break;
            }
        }

        if (!m_levelOrder.Contains(scene))
        {
            ClearLevelData();
            SetLevelOrder(scGlobalMenuController.GetLevelOrderForZone(zone.JsonLevelFile));
        }

        setLevel(m_levelOrder.IndexOf(scene));
        GameDataInstance.LastLevelPlayed = scene;
        GameDataInstance.LastZonePlayed = zone.ZoneSaveID;

        scJSONLevelData levelData = GetLevelDataForCurrentLevel();
        if (levelData != null && !string.IsNullOrEmpty(levelData.BackgroudMusic))
        {
            if (m_musicFade != null)
            {
                StopCoroutine(m_musicFade);
                m_musicFade = null;
            }
            m_musicSource.clip = Resources.Load(levelData.BackgroudMusic, typeof(AudioClip)) as AudioClip;
            m_musicSource.volume = GameDataInstance.GetMusicLeveled() / 10f;
            m_musicSource.loop = true;
            m_musicSource.Play();
        }
    }

    #region level order

    public static void SetLevelOrder(List<string> levelNames)
    {
        m_levelOrder = levelNames;
    }

    public static void AddLevelData(string scene, scJSONLevelData data)
    {
        m_levelData[scene] = data;
    }

    public void ClearLevelData()
    {
        m_levelData.Clear();
    }

    public static void setLevel(int level)
    {
        m_level = level;
    }

    public int getLevel()
    {
        return m_level;
    }

    /// <summary>
    /// The scene of that level of the order, or null outside it.
    /// </summary>
    public string GetLevelNameForLevelNum(int levelNum)
    {
        return SceneOfLevel(levelNum);
    }

    public static scJSONLevelData GetLevelDataForCurrentLevel()
    {
        return LevelDataOfLevel(m_level);
    }

    /// <summary>
    /// Null after the last level. The order held is one zone's, so the next level is always in
    /// the zone being played (every caller passes true).
    /// </summary>
    public static scJSONLevelData GetLevelDataForNextLevel(bool _sameZone)
    {
        return LevelDataOfLevel(m_level + 1);
    }

    public static bool CurrentLevelIsGamePlayLevel()
    {
        return m_levelToZoneMapping.ContainsKey(SceneManager.GetActiveScene().name);
    }

    private static string SceneOfLevel(int levelNum)
    {
        if (levelNum < 0 || levelNum >= m_levelOrder.Count)
        {
            return null;
        }
        return m_levelOrder[levelNum];
    }

    private static scJSONLevelData LevelDataOfLevel(int levelNum)
    {
        string scene = SceneOfLevel(levelNum);
        scJSONLevelData data = null;
        if (scene != null)
        {
            m_levelData.TryGetValue(scene, out data);
        }
        return data;
    }

    #endregion

    #region level flow

    /// <summary>
    /// Loads that level of the order, which becomes the last level played.
    /// </summary>
    public void loadLevel(int level)
    {
        setLevel(level);
        string scene = SceneOfLevel(level);
        GameDataInstance.LastLevelPlayed = scene;
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Called each frame by the camera at the end of its zoom: the first call loads the next level
    /// of the zone, or LevelSelect after the last.
    /// </summary>
    public void changeLevel()
    {
        if (m_levelChangeRequested)
        {
            return;
        }
        m_levelChangeRequested = true;

        if (CurrentLevelIsGamePlayLevel() && SceneOfLevel(m_level + 1) != null)
        {
            loadLevel(m_level + 1);
        }
        else
        {
            SceneManager.LoadScene("LevelSelect");
        }
    }

    /// <summary>
    /// The ship reached the level-end planet: the level is recorded completed and the next level
    /// of the zone unlocked.
    /// </summary>
    public void levelCompleted()
    {
        m_levelCompleted = true;

        if (CurrentLevelIsGamePlayLevel())
        {
            GameDataInstance.SetLevelCompleted(SceneManager.GetActiveScene().name);

            scJSONLevelData nextLevel = GetLevelDataForNextLevel(true);
            if (nextLevel != null)
            {
                GameDataInstance.SetLevelUnlocked(nextLevel.Scene);
            }
        }
    }

    public bool getLevelCompleted()
    {
        return m_levelCompleted;
    }

    public bool getIsDead()
    {
        return m_isDead;
    }

    /// <summary>
    /// The attempt is lost: the ship is hidden and a life spent (none when the life system is
    /// bypassed or lives are unlimited); the time lives reach 0 is stored for the refill. A crash
    /// (_crashed true) also opens the action menu as Died; quitting and restarting pass false. A
    /// second call for the same death changes nothing.
    /// </summary>
    public void death(bool _crashed)
    {
        if (m_isDead)
        {
            return;
        }
        m_isDead = true;

        Rocket.Death();

        scGameData gameData = GameDataInstance;
        if (!BypassLifeSystem && !gameData.HasUnlimitedLives && gameData.TotalLives > 0)
        {
            gameData.TotalLives--;
            if (gameData.TotalLives == 0)
            {
                gameData.SetProfileDateTime(scGameData.LIVES_EMPTY_TIME, DateTime.Now);
            }
        }

        if (_crashed)
        {
            FindObjectOfType<scCancelLaunch>().OpenActionMenuBecauseOfDeath();
        }
    }

    /// <summary>
    /// Alive again for a rewind: the ship, switched off by its death, is switched back on.
    /// </summary>
    public void rewindReset()
    {
        m_isDead = false;

        scRocket rocket = Rocket;
        rocket.enabled = true;
        rocket.OnResurrectForRewind();
    }

    /// <summary>
    /// Looked up once per scene, before its death switches it off.
    /// </summary>
    private static scRocket Rocket
    {
        get
        {
            if (m_rocket == null)
            {
                m_rocket = FindObjectOfType<scRocket>();
            }
            return m_rocket;
        }
    }

    public void SetGoToLevelSelectOnLoad(bool goToLevelSelect)
    {
        GoToLevelSelectOnLoad = goToLevelSelect;
    }

    public void SetLastSelectedZoneOnMenu(int zoneIndex)
    {
        LastSelectedZoneOnMenu = zoneIndex;
    }

    #endregion

    #region audio

    /// <summary>
    /// Fades the level's music out; it runs on the persistent object, across the coming load.
    /// </summary>
    public void FadeBGMusicOut()
    {
        if (m_instance.m_musicFade != null)
        {
            m_instance.StopCoroutine(m_instance.m_musicFade);
        }
        m_instance.m_musicFade = m_instance.StartCoroutine(FadeOutRoutine(m_instance.m_musicSource));
    }

    public void FadeAudioOut(AudioSource audioSource)
    {
        m_instance.StartCoroutine(FadeOutRoutine(audioSource));
    }

    /// <summary>
    /// Lowers the volume to 0 over one second, in real frame time so it also runs while Paused,
    /// then stops the source. It ends early when the source goes with its scene.
    /// </summary>
    private static IEnumerator FadeOutRoutine(AudioSource audioSource)
    {
        float volumePerSecond = audioSource.volume;
        while (audioSource != null && audioSource.volume > 0f)
        {
            audioSource.volume = Mathf.Max(0f, audioSource.volume - volumePerSecond * Time.deltaTime);
            yield return null;
        }

        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }

    #endregion
}
