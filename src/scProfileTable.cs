using System;
using System.Collections.Generic;

/// <summary>
/// One named table of the save data: typed values (integer, string, bool, DateTime) by key.
/// A getter gives the caller's default when the key is absent.
/// </summary>
public class scProfileTable
{
	//--Read and filled by scProfileData when it writes and reads the save file
	internal Dictionary<string, object> m_values = new Dictionary<string, object>();

	public int GetIntegerValue(string key, int defaultValue)
	{
		return GetValue(key, defaultValue);
	}

	public void SetIntegerValue(string key, int value)
	{
		m_values[key] = value;
	}

	/// <summary>
	/// An absent key gives an empty string, as Unity's PlayerPrefs.GetString does: a new profile's
	/// LastLevelPlayed is used as a level ID (the rocket counts an attempt of it in a bonus game).
	/// </summary>
	public string GetStringValue(string key)
	{
		return GetValue(key, string.Empty);
	}

	public void SetStringValue(string key, string value)
	{
		m_values[key] = value;
	}

	public bool GetBoolValue(string key, bool defaultValue)
	{
		return GetValue(key, defaultValue);
	}

	public void SetBoolValue(string key, bool value)
	{
		m_values[key] = value;
	}

	/// <summary>
	/// An absent key gives the default, or DateTime.MinValue (long ago) when no default is given.
	/// </summary>
	public DateTime GetDateTimeValue(string key, DateTime? defaultValue = null)
	{
		return GetValue(key, defaultValue ?? DateTime.MinValue);
	}

	public void SetDateTimeValue(string key, DateTime value)
	{
		m_values[key] = value;
	}

	private T GetValue<T>(string key, T defaultValue)
	{
		object value;
		return m_values.TryGetValue(key, out value) ? (T)value : defaultValue;
	}
}
