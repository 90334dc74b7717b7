/*
 * Keeps the player's save state: settings, currency and power-up counts, ship choice, zone and
 * level progress, and item and notification flags. Each value is held twice. A private field holds
 * it for reads, and a named scProfileTable holds it inside one static scProfileData that all
 * instances share. A setter writes the field, fetches the table, sets the key and hands the table
 * back with AddOrUpdateProfileTable, and most property setters then save the file.
 * LoadGameDataFromFile must run first: it creates the shared profile, loads it and builds an
 * instance whose fields are filled from the tables. Level records are cached in a dictionary and
 * are built from their own per-level tables on first lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class scGameData
{
	/// <summary>
	/// Names of the profile tables for levels, zones, global values and items. The level name is a
	/// prefix joined to each level's UniqueID, so every level gets its own table.
	/// </summary>
	private const string LEVEL_TABLE_KEY = "LevelTableKey";
	private const string ZONE_TABLE_KEY = "ZoneTableKey";
	public const string GLOBAL_TABLE_KEY = "GlobalTableKey";
	private const string ITEM_TABLE_KEY = "ItemTableKey";
	
	/// <summary>
	/// Keys inside the global table for the values mirrored by the fields below.
	/// </summary>
	private const string LAST_ZONE_PLAYED_KEY = "LastZonePlayedKey";
	private const string LAST_LEVEL_PLAYED_KEY = "LastLevelPlayedKey";
	private const string TOTAL_STARS_KEY = "TotalStarsKey";
	private const string TOTAL_TOKENS_KEY = "TotalTokensKey";
	private const string BGM_VOLUME_KEY = "BGMVolumeKey";
	private const string SFX_VOLUME_KEY = "SFXVolumeKey";
	private const string QUALITY_KEY = "QualityKey";
	private const string CURRENT_SHIP_MODEL_KEY = "CurrentShipModelKey";
	private const string CURRENT_SHIP_TRAIL_KEY = "CurrentShipTrailKey";
	private const string CURRENT_SHIP_MATERIAL_KEY = "CurrentShipMaterialKey";
	
	/// <summary>
	/// The TOTAL_, TIME_ and UNLIMITED_ power-up keys live in the item table. The MAX_ keys are
	/// read and written by the Max properties through the generic helpers, which use the global
	/// table.
	/// </summary>
	private const string TOTAL_PREDICTOR_POWERUPS = "TotalPredictorPowerups";
	private const string MAX_PREDICTOR_POWERUPS = "MaxPredictorPowerups";
	private const string TIME_PREDICTOR_USED = "TimePredictorUsed";
	
	private const string TOTAL_REWIND_POWERUPS = "TotalRewindPowerups";
	private const string UNLIMITED_REWINDS = "UnlimitedRewinds";
	private const string UNLIMITED_BOOSTS = "UnlimitedBoosts";
	private const string UNLIMITED_PREDICTORS = "UnlimitedPredictors";
	private const string MAX_REWIND_POWERUPS = "MaxRewindPowerups";
	private const string TOTAL_BOOST_POWERUPS = "TotalBoostPowerups";
	private const string MAX_BOOST_POWERUPS = "MaxBoostPowerups";
	private const string NEW_UNLOCKS_NOTIFICATION = "NewUnlocksNotification";
	private const string LIVES = "Lives";
	private const string NO_ADS = "NoAds";

	private const string UNLIMITED_LIVES = "UnlimitedLives";
	
	/// <summary>
	/// Keys inside each per-level table. LEVEL_UNIQUE_ID_KEY also marks that a level table holds
	/// saved data; see CreateLevelDataFromTable.
	/// </summary>
	private const string LEVEL_UNIQUE_ID_KEY = "LevelUniqueIDKey";
	private const string LEVEL_STARS_COLLECTED_KEY = "LevelStarsCollectedKey";
	private const string LEVEL_UNLOCKED_KEY = "LevelUnlockedKey";
	private const string LEVEL_COMPLETED_KEY = "LevelCompletedKey";
	private const string LEVEL_NUM_ATTEMPTS_BEFORE_COMPLETED_KEY = "LevelNumAttemptsBeforeCompletedKey";
	private const string LEVEL_CHALLENGE_COMPLETED = "LevelChallengeCompleted";
	private const string LEVEL_REVEALED_CHALLENGE = "LevelHasRevealedChallenge";
	
	/// <summary>
	/// Prefix joined directly to a zone id in the zone table, so zone 2 is flagged under
	/// ZONE_UNLOCKED_2.
	/// </summary>
	public const string ZoneUnlockedString = "ZONE_UNLOCKED_";
	/// <summary>
	/// This prefix also gets the id with no separator (zone 2 gives ZONE_UNLOCKED_NOTIFED2).
	/// ITEM_UNLOCKED and CHALLENGE_NOTIFIED get an underscore added by their builders.
	/// </summary>
	private const string ZONE_UNLOCKED_NOTIFIED_KEY = "ZONE_UNLOCKED_NOTIFED";
	private const string ITEM_UNLOCKED = "ITEM_UNLOCKED";
	private const string CHALLENGE_NOTIFIED = "CHALLENGE_NOTIFED";

	/// <summary>
	/// Public key names for flags and timestamps that have no dedicated field. Callers can pass
	/// them to the generic GetProfile/SetProfile accessors below, which default to the global
	/// table.
	/// </summary>
	public static string TIME_FREE_TOKEN_AD_WATCHED = "TimeFreeTokenAdWatched";
	public static string TIME_LAST_SPECIAL_OFFER_SHOWED = "TimeLastSpecialOfferShowed";
	public static string TIME_LAST_FREE_POWERUP_SHOWED = "TimeLastFreePowerUpShowed";
	public static string KEY_AD_WATCHED_FIRST_TIME = "AdWatchedFirstTime";
	public static string BOOST_TUTORIAL_COMPLETED = "BoostTutorialCompleted";
	public static string REWIND_TUTORIAL_COMPLETED = "RewindTutorialCompleted";
	public static string SEEN_ACTION_MENU_NORMAL = "SeenActionMenuNormal";
	public static string HAS_AUTO_ADJUST_QUALITY = "HasAutoAdjustQuality";
	public static string FIRST_TIME_CUSTOMISATION_SCREEN = "FirstTimeCustomisationScreen";
	public static string FIRST_TIME_BONUS_SCREEN = "FirstTimeBonusScreen";
	public static string LAST_FREE_POWERUP_WATCH_TIME = "LastFreePowerupWatchTime";
	public static string ITEM_HAS_BEEN_NOTIFIED = "ItemHasBeenNotified";
	public static string LIVES_EMPTY_TIME = "LivesEmptyTime";
	public static string QUALITY_AUTO_CHANGED_FIRST_TIME = "QualityAutoChangedFirstTime";
	public static string GAME_SUSPENDED_TIME = "GameSuspendedTime";
	
	/// <summary>
	/// Static, so every scGameData instance reads and writes the same profile. It stays null until
	/// LoadGameDataFromFile runs, and any member that dereferences it before then throws
	/// NullReferenceException.
	/// </summary>
	private static scProfileData m_profileData;

	#region members

	/// <summary>
	/// Zones enter only through AddZoneData. Their unlocked flag in the zone table is a separate
	/// record from these objects.
	/// </summary>
	private List<scZoneData> m_zoneData;
	/// <summary>
	/// Cache of level records keyed by UniqueID, filled by AddLevelData and on demand by
	/// GetLevelData.
	/// </summary>
	private Dictionary<string, scLevelData> m_levelDataDictionary;

	private int m_lastZonePlayed;
	private string m_lastLevelPlayed;
	private int m_totalStarsCollected;
	private int m_totalTokens;
	private int m_backgroundMusicVolume;
	private int m_SFXVolume;
	private int m_quality;
	
	private string m_currentShipModel;
	private string m_currentShipTrail;
	private string m_currentShipMaterial;
	
	private int m_totalTrajectoryPredictors;
	private DateTime m_timePredictorUsed;
	
	private int m_totalRewinds;
	private bool m_unlimitedRewinds;
	private bool m_unlimitedBoosts;
	private bool m_unlimitedPredictors;
	private int m_totalBoosts;
	
	private bool m_newUnlocks;
	
	private int m_lives;
	private bool m_noAds;

	private bool m_unlimitedLives;

	#endregion

	#region getters/setters

	public int LastZonePlayed
	{
		get{ return m_lastZonePlayed;}
		set
		{
			m_lastZonePlayed = value;
			// Fetch, change and re-register the table so the profile holds the new value. This
			// setter does not save, so the value reaches the file only when a later call saves.
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(LAST_ZONE_PLAYED_KEY, m_lastZonePlayed);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		}
	}
	
	public string LastLevelPlayed
	{
		get { return m_lastLevelPlayed;}
		set
		{
			m_lastLevelPlayed = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetStringValue(LAST_LEVEL_PLAYED_KEY, m_lastLevelPlayed);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		}
	}
	
	public int TotalStarsCollected
	{
		get{ return m_totalStarsCollected;}
		set
		{
			m_totalStarsCollected = value;
			// Like the two setters above, this one leaves the save to a later call.
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(TOTAL_STARS_KEY, m_totalStarsCollected);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		}
	}

	public int TotalTokens
	{
		get { return m_totalTokens; }
		set
		{
			m_totalTokens = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(TOTAL_TOKENS_KEY, m_totalTokens);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			// Tokens are saved at once, unlike the three values above.
			SaveGameDataToFile();
		}
	}

	public int BackgroundMusicVolume
	{
		get { return m_backgroundMusicVolume; }
		set
		{
			m_backgroundMusicVolume = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(BGM_VOLUME_KEY, m_backgroundMusicVolume);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}

	/// <summary>
	/// Scales the stored music volume by 0.4 for playback, e.g. 10 gives 4.0 and 5 gives 2.0. A
	/// volume of 0 skips the branch and returns 0.
	/// </summary>
	public float GetMusicLeveled()
	{
		float volume = m_backgroundMusicVolume;
		if ( volume != 0f )
		{
			volume = m_backgroundMusicVolume * 0.4f;
		}

		return volume;
	}

	public int SFXVolume
	{
		get { return m_SFXVolume; }
		set
		{
			m_SFXVolume = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(SFX_VOLUME_KEY, m_SFXVolume);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}

	public int Quality
	{
		get
		{
			return m_quality;
		}
		set
		{
			m_quality = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(QUALITY_KEY, m_quality);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}
	
	public string CurrentShipModel
	{
		get { return m_currentShipModel; }
		set
		{
			m_currentShipModel = value;
			// The three ship choices are written to the global table without saving the file.
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetStringValue(CURRENT_SHIP_MODEL_KEY, m_currentShipModel);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		}
	}

	public string CurrentShipTrail
	{
		get { return m_currentShipTrail; }
		set
		{
			m_currentShipTrail = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetStringValue(CURRENT_SHIP_TRAIL_KEY, m_currentShipTrail);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		}
	}

	public string CurrentShipMaterial
	{
		get { return m_currentShipMaterial; }
		set
		{
			m_currentShipMaterial = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetStringValue(CURRENT_SHIP_MATERIAL_KEY, m_currentShipMaterial);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		}
	}
	
	public int TotalTrajectoryPredictors
	{
		get { return m_totalTrajectoryPredictors; }
		set
		{
			m_totalTrajectoryPredictors = value;
			// Power-up counts live in the item table, not the global one.
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetIntegerValue(TOTAL_PREDICTOR_POWERUPS, m_totalTrajectoryPredictors);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}

	public int MaxTrajectoryPredictors
	{
		// Read from the global table, with 3 as the default when nothing is stored, not from the
		// item table that holds the matching total.
		get{ return GetProfileInt(MAX_PREDICTOR_POWERUPS, 3); }
		set{ SetProfileIntAndSave(MAX_PREDICTOR_POWERUPS, value); }
	}
	
	public DateTime TimePredictorUsed
	{
		get { return m_timePredictorUsed; }
		set
		{
			m_timePredictorUsed = value;
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetDateTimeValue(TIME_PREDICTOR_USED, m_timePredictorUsed);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}

	/// <summary>
	/// Generic timestamp writer for the global table, for keys such as the public TIME_ names. It
	/// saves immediately.
	/// </summary>
	public void SetProfileDateTime(string key, DateTime value)
	{
		scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
		globalTable.SetDateTimeValue(key, value);
		m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		SaveGameDataToFile();
	}

	public DateTime GetProfileDateTime(string key, DateTime? defaultDate = null)
	{
		// Reads only the global table, where SetProfileDateTime writes, and passes defaultDate on
		// to GetDateTimeValue.
		return m_profileData.GetTable(GLOBAL_TABLE_KEY).GetDateTimeValue(key, defaultDate);
	}

	public int TotalRewinds
	{
		get { return m_totalRewinds; }
		set
		{
			m_totalRewinds = value;
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetIntegerValue(TOTAL_REWIND_POWERUPS, m_totalRewinds);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}

	public bool UnlimitedRewinds
	{
		get { return m_unlimitedRewinds; }
		set
		{
			m_unlimitedRewinds = value;
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetBoolValue(UNLIMITED_REWINDS, m_unlimitedRewinds);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}

	public bool UnlimitedBoosts
	{
		get { return m_unlimitedBoosts; }
		set
		{
			m_unlimitedBoosts = value;
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetBoolValue(UNLIMITED_BOOSTS, m_unlimitedBoosts);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}

	public bool UnlimitedPredictors
	{
		get { return m_unlimitedPredictors; }
		set
		{
			m_unlimitedPredictors = value;
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetBoolValue(UNLIMITED_PREDICTORS, m_unlimitedPredictors);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}

	public int MaxRewindPowerups
	{
		// Same pattern as MaxTrajectoryPredictors: global table, default 3, saved on set.
		get { return GetProfileInt(MAX_REWIND_POWERUPS, 3); }
		set { SetProfileIntAndSave(MAX_REWIND_POWERUPS, value); }
	}

	public int TotalBoosts
	{
		get { return m_totalBoosts; }
		set
		{
			m_totalBoosts = value;
			scProfileTable itemsTable = m_profileData.GetTable(ITEM_TABLE_KEY);
			itemsTable.SetIntegerValue(TOTAL_BOOST_POWERUPS, m_totalBoosts);
			m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemsTable);
			SaveGameDataToFile();
		}
	}
	
	public int MaxBoostPowerups
	{
		// Same pattern again for boosts: global table, default 3, saved on set.
		get { return GetProfileInt(MAX_BOOST_POWERUPS, 3); }
		set{ SetProfileIntAndSave(MAX_BOOST_POWERUPS, value); }
	}
	
	public bool NewUnlocks
	{
		get
		{
			return m_newUnlocks;
		}
		set
		{
			m_newUnlocks = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetBoolValue(NEW_UNLOCKS_NOTIFICATION, m_newUnlocks);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}
	
	/// <summary>
	/// Stored under LIVES in the global table; loading falls back to
	/// scController.LIFE_START_AMOUNT.
	/// </summary>
	public int TotalLives
	{
		get { return m_lives; }
		set
		{
			m_lives = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetIntegerValue(LIVES, m_lives);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}

	public bool HasDisabledAds
	{
		get { return m_noAds; }
		set
		{
			m_noAds = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetBoolValue(NO_ADS, m_noAds);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}

	public bool HasUnlimitedLives
	{
		get { return m_unlimitedLives; }
		set
		{
			m_unlimitedLives = value;
			scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
			globalTable.SetBoolValue(UNLIMITED_LIVES, m_unlimitedLives);
			m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
			SaveGameDataToFile();
		}
	}
	
	public bool GetProfileBool(string key)
	{
		// A missing key reads as false.
		return m_profileData.GetTable(GLOBAL_TABLE_KEY).GetBoolValue(key, false);
	}

	/// <summary>
	/// Reads from any named table, e.g. ITEM_TABLE_KEY, while SetProfileBoolAndSave below writes
	/// only the global table.
	/// </summary>
	public bool GetProfileBool(string key, string table)
	{
		return m_profileData.GetTable(table).GetBoolValue(key, false);
	}

	public void SetProfileBoolAndSave(string key, bool value)
	{
		scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
		globalTable.SetBoolValue(key, value);
		m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		SaveGameDataToFile();
	}

	/// <summary>
	/// Defaults to 0 unless the caller passes another value; the Max properties pass 3.
	/// </summary>
	public int GetProfileInt(string key, int defaultval = 0)
	{
		return m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(key, defaultval);
	}

	public void SetProfileIntAndSave(string key, int value)
	{
		scProfileTable globalTable = m_profileData.GetTable(GLOBAL_TABLE_KEY);
		globalTable.SetIntegerValue(key, value);
		m_profileData.AddOrUpdateProfileTable(GLOBAL_TABLE_KEY, globalTable);
		SaveGameDataToFile();
	}
	
	#endregion
	
	/// <summary>
	/// Sets only start-up defaults and does not create the shared profile. In ConstructGameData the
	/// object initializer runs after this body and replaces these values with what the tables
	/// return, whose defaults differ (SFX 10 there versus 5 here).
	/// </summary>
	public scGameData()
	{
		m_zoneData = new List<scZoneData>();
		m_levelDataDictionary = new Dictionary<string, scLevelData>();
		m_lastZonePlayed = 0;
		m_lastLevelPlayed = string.Empty;
		m_totalStarsCollected = 0;
		m_backgroundMusicVolume = 10;
		m_SFXVolume = 5;
	}

	#region methods

	/// <summary>
	/// Appends without checking ZoneSaveID. If an id is added twice, both entries remain and
	/// lookups by id find the first.
	/// </summary>
	public void AddZoneData(scZoneData zoneData)
	{
		m_zoneData.Add(zoneData);
	}

	/// <summary>
	/// Inserts or replaces the cached level by UniqueID, then mirrors it into its table without
	/// saving the file.
	/// </summary>
	public void AddLevelData(scLevelData levelData)
	{
		if (!m_levelDataDictionary.ContainsKey(levelData.UniqueID))
		{
			m_levelDataDictionary.Add(levelData.UniqueID, levelData);
		}
		else
		{
			m_levelDataDictionary[levelData.UniqueID] = levelData;
		}
		ConvertLevelDataToTable(levelData);
	}

	/// <summary>
	/// Writes every field of the level into the table named LEVEL_TABLE_KEY plus UniqueID, e.g. id
	/// Level3 gives LevelTableKeyLevel3, and re-registers it without saving. Storing UniqueID is
	/// what later makes CreateLevelDataFromTable treat the table as filled.
	/// </summary>
	public void ConvertLevelDataToTable(scLevelData levelData)
	{
		string levelKey = LEVEL_TABLE_KEY + levelData.UniqueID;
		scProfileTable levelTable = m_profileData.GetTable(levelKey);

		levelTable.SetStringValue(LEVEL_UNIQUE_ID_KEY, levelData.UniqueID);
		levelTable.SetIntegerValue(LEVEL_STARS_COLLECTED_KEY, levelData.StarsCollected);
		levelTable.SetBoolValue(LEVEL_UNLOCKED_KEY, levelData.LevelUnlocked);
		levelTable.SetBoolValue(LEVEL_COMPLETED_KEY, levelData.LevelCompleted);
		levelTable.SetIntegerValue(LEVEL_NUM_ATTEMPTS_BEFORE_COMPLETED_KEY, levelData.NumberOfAttemptsBeforeLevelCompleted);
		levelTable.SetBoolValue(LEVEL_CHALLENGE_COMPLETED, levelData.ChallengeCompleted);
		levelTable.SetBoolValue(LEVEL_REVEALED_CHALLENGE, levelData.HasRevealedChallenge);

		m_profileData.AddOrUpdateProfileTable(levelKey, levelTable);
	}
	
	/// <summary>
	/// Linear scan of m_zoneData by ZoneSaveID; GetZoneData below runs the same scan and returns
	/// the match or null.
	/// </summary>
	public bool CheckDataExistForZone(int id)
	{
		foreach (scZoneData zone in m_zoneData)
		{
			if (zone.ZoneSaveID == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the live list, so a caller's changes affect this object.
	/// </summary>
	public List<scZoneData> GetAllZoneData()
	{
		return m_zoneData;
	}

	/// <summary>
	/// GetLevelData builds and caches a record from the level's table when the id is not cached
	/// yet, so this check also adds an entry for a new id.
	/// </summary>
	public bool CheckDataExistsForLevel(string id)
	{
		scLevelData level = GetLevelData(id);
		return level != null;
	}

	/// <summary>
	/// Sets the flag on the in-memory zone object and saves, leaving the zone table that
	/// GetZoneUnlocked reads untouched. Does nothing when no zone has the id.
	/// </summary>
	public void SetZoneUnlockedDebug(int id)
	{
		foreach (scZoneData zone in m_zoneData)
		{
			if (zone.ZoneSaveID == id)
			{
				zone.ZoneUnlocked = true;
				SaveGameDataToFile();
				return;
			}
		}
	}

	public void SetZoneUnlocked(int id)
	{
		// Stored under ZONE_UNLOCKED_ plus id and saved; this class has no method that sets it
		// back to false.
		scProfileTable zoneTable = m_profileData.GetTable(ZONE_TABLE_KEY);
		zoneTable.SetBoolValue(ZoneUnlockedString + id, true);
		m_profileData.AddOrUpdateProfileTable(ZONE_TABLE_KEY, zoneTable);
		SaveGameDataToFile();
	}

	public bool GetZoneUnlocked(int id)
	{
		scProfileTable zoneTable = m_profileData.GetTable(ZONE_TABLE_KEY);
		return zoneTable.GetBoolValue(ZoneUnlockedString + id, false);
	}

	/// <summary>
	/// Passing forceSave false lets a caller unlock several levels and save once. The table and
	/// cache are updated either way.
	/// </summary>
	public void SetLevelUnlocked(string id, bool forceSave = true)
	{
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			level.LevelUnlocked = true;
			ConvertLevelDataToTable(level);

			if (forceSave)
			{
				SaveGameDataToFile();
			}

			m_levelDataDictionary[id] = level;
		}
	}

	public bool GetLevelUnlocked(string id)
	{
		scLevelData level = GetLevelData(id);

		if (level != null)
		{
			return level.LevelUnlocked;
		}

		return false;
	}
	
	/// <summary>
	/// Built the same way for reads and writes, so both sides use one key per zone.
	/// </summary>
	private string BuildZoneUnlockedNotifiedKey(int id)
	{
		return ZONE_UNLOCKED_NOTIFIED_KEY + id;
	}
	
	public bool GetZoneUnlockedNotified(int id)
	{
		scProfileTable zoneTable = m_profileData.GetTable(ZONE_TABLE_KEY);
		return zoneTable.GetBoolValue(BuildZoneUnlockedNotifiedKey(id), false);
	}
	
	public void SetZoneUnlockedNotified(int id)
	{
		scProfileTable zoneTable = m_profileData.GetTable(ZONE_TABLE_KEY);
		zoneTable.SetBoolValue(BuildZoneUnlockedNotifiedKey(id), true);
		m_profileData.AddOrUpdateProfileTable(ZONE_TABLE_KEY, zoneTable);
		SaveGameDataToFile();
	}
	
	public scZoneData GetZoneData(int id)
	{
		foreach (scZoneData zone in m_zoneData)
		{
			if (zone.ZoneSaveID == id)
			{
				return zone;
			}
		}
		return null;
	}

	public int GetStarsCollectedInLevel(string id)
	{
		// Goes through GetLevelData, so an unseen id is first loaded from its table and cached.
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			return level.StarsCollected;
		}
		return 0;
	}

	/// <summary>
	/// Stores count as given, even if lower than before, then mirrors it to the table and saves.
	/// </summary>
	public void SetStarsCollectedInLevel(string id, int count)
	{
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			level.StarsCollected = count;
			ConvertLevelDataToTable(level);
			SaveGameDataToFile();
			m_levelDataDictionary[id] = level;
		}
	}

	public void SetLevelCompleted(string id)
	{
		scLevelData level = GetLevelData(id);
		// The guard means completing an already completed level does no table write or save.
		if (level != null && level.LevelCompleted == false)
		{
			level.LevelCompleted = true;
			ConvertLevelDataToTable(level);
			SaveGameDataToFile();
			m_levelDataDictionary[id] = level;
		}
	}

	/// <summary>
	/// Same one-way guard: once revealed, later calls do nothing.
	/// </summary>
	public void SetLevelRevealedChallenge(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null && level.HasRevealedChallenge == false)
		{
			level.HasRevealedChallenge = true;
			ConvertLevelDataToTable(level);
			SaveGameDataToFile();
			m_levelDataDictionary[id] = level;
		}
	}

	/// <summary>
	/// One-way as well: a completed challenge is never written again here.
	/// </summary>
	public void SetLevelChallengeCompleted(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null && level.ChallengeCompleted == false)
		{
			level.ChallengeCompleted = true;
			ConvertLevelDataToTable(level);
			SaveGameDataToFile();
			m_levelDataDictionary[id] = level;
		}
	}

	/// <summary>
	/// Counts only while the level is not completed, so the number freezes at completion. For
	/// example, 2 becomes 3 and is saved. A level loaded from a table that lacks this key starts at
	/// -1.
	/// </summary>
	public void IncrementNumberOfAttemptsBeforeLevelCompleted(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null && level.LevelCompleted == false)
		{
			level.NumberOfAttemptsBeforeLevelCompleted = level.NumberOfAttemptsBeforeLevelCompleted + 1;
			ConvertLevelDataToTable(level);
			SaveGameDataToFile();
			m_levelDataDictionary[id] = level;
		}
	}

	public int GetNumberOfAttemptsBeforeLevelCompleted(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			return level.NumberOfAttemptsBeforeLevelCompleted;
		}

		return 0;
	}

	public bool GetLevelCompleted(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			return level.LevelCompleted;
		}
		return false;
	}

	public bool GetChallengeCompleted(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			return level.ChallengeCompleted;
		}

		return false;
	}

	public bool GetChallengeRevealed(string id)
	{
		scLevelData level = GetLevelData(id);
		if (level != null)
		{
			return level.HasRevealedChallenge;
		}

		return false;
	}

	/// <summary>
	/// Key inside the item table. An enum member named X gives ITEM_UNLOCKED_X.
	/// </summary>
	private string BuildItemUnlockString(scItemKing.Items item)
	{
		return ITEM_UNLOCKED + "_" + item.ToString();
	}

	public bool GetItemUnlocked(scItemKing.Items item)
	{
		scProfileTable itemTable = m_profileData.GetTable(ITEM_TABLE_KEY);
		return itemTable.GetBoolValue(BuildItemUnlockString(item), false);
	}

	public void SetItemUnlocked(scItemKing.Items item)
	{
		scProfileTable itemTable = m_profileData.GetTable(ITEM_TABLE_KEY);
		itemTable.SetBoolValue(BuildItemUnlockString(item), true);
		m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemTable);
		// Saves through the profile directly, which has the same effect as this class's
		// SaveGameDataToFile.
		m_profileData.SaveGameDataToFile();
	}

	/// <summary>
	/// Key inside the item table, e.g. level Level3 gives CHALLENGE_NOTIFED_Level3.
	/// </summary>
	private string BuildChallengeNotifiedString(string level)
	{
		return CHALLENGE_NOTIFIED + "_" + level;
	}

	public bool GetChallengeNotified(string level)
	{
		scProfileTable itemTable = m_profileData.GetTable(ITEM_TABLE_KEY);
		return itemTable.GetBoolValue(BuildChallengeNotifiedString(level), false);
	}

	public void SetChallengeNotified(string level)
	{
		scProfileTable itemTable = m_profileData.GetTable(ITEM_TABLE_KEY);
		itemTable.SetBoolValue(BuildChallengeNotifiedString(level), true);
		m_profileData.AddOrUpdateProfileTable(ITEM_TABLE_KEY, itemTable);
		m_profileData.SaveGameDataToFile();
	}
	
	/// <summary>
	/// Checks the cache first. On a miss, CreateLevelDataFromTable builds the record and adds it to
	/// the dictionary, so later calls hit the cache.
	/// </summary>
	private scLevelData GetLevelData(string id)
	{
		if (!m_levelDataDictionary.ContainsKey(id))
		{
			return CreateLevelDataFromTable(id);
		}

		return m_levelDataDictionary[id];
	}
	#endregion
	
	#region static methods

	/// <summary>
	/// Creates the shared profile on the first call only, reloads it from file on every call and
	/// returns a new instance. Earlier instances keep their own field copies while sharing the
	/// reloaded profile.
	/// </summary>
	public static scGameData LoadGameDataFromFile()
	{
		if (m_profileData == null)
		{
			m_profileData = new scProfileData();
		}

		m_profileData.LoadGameDataFromFile();

		return ConstructGameData();
	}
	
	/// <summary>
	/// Each field comes from its table, with a default for missing keys: tokens and the three
	/// power-up counts 1, music and SFX volume 10, quality High, lives LIFE_START_AMOUNT, flags
	/// false. Max values, zones and level records are not loaded here; they are read on demand.
	/// </summary>
	private static scGameData ConstructGameData()
	{
		scGameData gameData = new scGameData
		{
			m_lastZonePlayed = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(LAST_ZONE_PLAYED_KEY, 0),
			m_lastLevelPlayed = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetStringValue(LAST_LEVEL_PLAYED_KEY),
			m_totalStarsCollected = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(TOTAL_STARS_KEY, 0),
			m_totalTokens = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(TOTAL_TOKENS_KEY, 1),
			m_backgroundMusicVolume = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(BGM_VOLUME_KEY, 10),
			m_SFXVolume = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(SFX_VOLUME_KEY, 10),
			m_currentShipModel = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetStringValue(CURRENT_SHIP_MODEL_KEY),
			m_currentShipTrail = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetStringValue(CURRENT_SHIP_TRAIL_KEY),
			m_currentShipMaterial = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetStringValue(CURRENT_SHIP_MATERIAL_KEY),
			m_totalTrajectoryPredictors = m_profileData.GetTable(ITEM_TABLE_KEY).GetIntegerValue(TOTAL_PREDICTOR_POWERUPS, 1),
			m_timePredictorUsed = m_profileData.GetTable(ITEM_TABLE_KEY).GetDateTimeValue(TIME_PREDICTOR_USED),
			m_totalRewinds = m_profileData.GetTable(ITEM_TABLE_KEY).GetIntegerValue(TOTAL_REWIND_POWERUPS, 1),
			m_totalBoosts = m_profileData.GetTable(ITEM_TABLE_KEY).GetIntegerValue(TOTAL_BOOST_POWERUPS, 1),
			m_quality = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(QUALITY_KEY, (int)QualityLevels.High),
			m_newUnlocks = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetBoolValue(NEW_UNLOCKS_NOTIFICATION, false),
			m_unlimitedBoosts = m_profileData.GetTable(ITEM_TABLE_KEY).GetBoolValue(UNLIMITED_BOOSTS, false),
			m_unlimitedRewinds = m_profileData.GetTable(ITEM_TABLE_KEY).GetBoolValue(UNLIMITED_REWINDS, false),
			m_unlimitedPredictors = m_profileData.GetTable(ITEM_TABLE_KEY).GetBoolValue(UNLIMITED_PREDICTORS, false),
			m_noAds = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetBoolValue(NO_ADS, false),
			m_lives = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetIntegerValue(LIVES, scController.LIFE_START_AMOUNT),
			m_unlimitedLives = m_profileData.GetTable(GLOBAL_TABLE_KEY).GetBoolValue(UNLIMITED_LIVES, false)
		};
		
		return gameData;
	}
	
	/// <summary>
	/// An empty or missing stored UniqueID means the level was never written, so the record keeps
	/// scLevelData's own defaults. Dictionary.Add throws on an existing key, so this relies on
	/// GetLevelData calling it only after a cache miss.
	/// </summary>
	private scLevelData CreateLevelDataFromTable( string ID )
	{
		string levelKey = LEVEL_TABLE_KEY + ID;
		scProfileTable levelTable = m_profileData.GetTable(levelKey);

		scLevelData newLevel = new scLevelData(ID);
		if (!string.IsNullOrEmpty(levelTable.GetStringValue(LEVEL_UNIQUE_ID_KEY)))
		{
			newLevel.StarsCollected = levelTable.GetIntegerValue(LEVEL_STARS_COLLECTED_KEY, 0);
			newLevel.LevelUnlocked = levelTable.GetBoolValue(LEVEL_UNLOCKED_KEY, false);
			newLevel.LevelCompleted = levelTable.GetBoolValue(LEVEL_COMPLETED_KEY, false);
			newLevel.NumberOfAttemptsBeforeLevelCompleted = levelTable.GetIntegerValue(LEVEL_NUM_ATTEMPTS_BEFORE_COMPLETED_KEY, -1);
			newLevel.ChallengeCompleted = levelTable.GetBoolValue(LEVEL_CHALLENGE_COMPLETED, false);
			newLevel.HasRevealedChallenge = levelTable.GetBoolValue(LEVEL_REVEALED_CHALLENGE, false);
		}

		m_levelDataDictionary.Add(ID, newLevel);

		return newLevel;
	}
	
	public void SaveGameDataToFile()
	{
		m_profileData.SaveGameDataToFile();
	}

	/// <summary>
	/// Static, but it needs the profile that LoadGameDataFromFile creates.
	/// </summary>
	public static void DeleteSaveData()
	{
		m_profileData.DeleteGameData();
	}

	/// <summary>
	/// Acts on scController.GameDataInstance rather than this instance, and saves many times along
	/// the way. It reads the Zones resource, a JSON object whose Zones array gives each zone's
	/// ZoneSaveID and the name of the Levels/ resource that lists its levels.
	/// </summary>
	public void UnlockAll()
	{
		scController.GameDataInstance.TotalStarsCollected = 999;

		// Resources.Load returns null for a missing asset, so a missing Zones or level file throws
		// on .text.
		TextAsset jsonFile = (TextAsset) Resources.Load("Zones");

		JSONNode jsonNode = JSON.Parse (jsonFile.text);

		JSONArray array = jsonNode ["Zones"] as JSONArray;

		for (int i = 0; i < array.Count; i++)
		{
			//set zone to be unlocked
			JSONNode node = array[i];
			// int.Parse throws FormatException if ZoneSaveID is not an integer string.
			int saveID = int.Parse(node["ZoneSaveID"]);
			string jsonLevel = node["ZoneJson"];

			// Both calls are needed because the in-memory zone object and the zone table flag are
			// separate records.
			scController.GameDataInstance.SetZoneUnlockedDebug(saveID);
			scController.GameDataInstance.SetZoneUnlocked(saveID);
			TextAsset levelJSONFile = (TextAsset) Resources.Load("Levels/" + jsonLevel);
			JSONNode jsonLevelNode = JSON.Parse (levelJSONFile.text);

			JSONArray levelArray = jsonLevelNode ["Levels"] as JSONArray;

			//construct jsonData objects from string
			for (int x = 0; x < levelArray.Count; x++)
			{
				JSONNode levelNode = levelArray[x];

				string levelName = levelNode["LevelName"];
				string levelScene = levelNode["LevelScene"];
				string levelBGM = levelNode["BackgroundMusic"];

				// Only Scene is used below, as the level's UniqueID; the name and music are filled
				// but not read again in this method.
				scJSONLevelData jsonLevelData = new scJSONLevelData();
				jsonLevelData.Level = levelName; 
				jsonLevelData.Scene = levelScene;
				jsonLevelData.BackgroudMusic = levelBGM;

				scLevelData levelData;
				// CheckDataExistsForLevel already caches a record for the scene, so the else
				// branch returns that record. AddLevelData then stores it, and SetLevelUnlocked
				// saves after every level.
				if ( !scController.GameDataInstance.CheckDataExistsForLevel(jsonLevelData.Scene) )
				{
					levelData = new scLevelData(jsonLevelData.Scene);
				}
				else
				{
					levelData = scController.GameDataInstance.GetLevelData(jsonLevelData.Scene);
				}
				scController.GameDataInstance.AddLevelData(levelData);
				scController.GameDataInstance.SetLevelUnlocked(jsonLevelData.Scene, true);
			}
		}

		// Enum.GetValues covers every Items member, and each unlock is saved separately.
		foreach ( scItemKing.Items itemsEnum in Enum.GetValues(typeof(scItemKing.Items)) )
		{
			scController.GameDataInstance.SetItemUnlocked(itemsEnum);
		}

		// Each of these setters writes the item table and saves on its own.
		scController.GameDataInstance.TotalRewinds = 1000;
		scController.GameDataInstance.TotalTrajectoryPredictors = 1000;
		scController.GameDataInstance.TotalBoosts = 1000;
	}
	#endregion
}
