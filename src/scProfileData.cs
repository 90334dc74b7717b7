using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The save data: named scProfileTables, written as one plain text file under
/// Application.persistentDataPath. Each value is one line of four tab-separated fields:
/// table, key, type (int, string, bool, datetime) and value.
/// </summary>
public class scProfileData
{
	private const string SAVE_FILE_NAME = "ProfileData.txt";

	private const string TYPE_INT = "int";
	private const string TYPE_STRING = "string";
	private const string TYPE_BOOL = "bool";
	private const string TYPE_DATETIME = "datetime";

	private Dictionary<string, scProfileTable> m_tables = new Dictionary<string, scProfileTable>();

	private static string SaveFilePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	/// <summary>
	/// The held table for that key, or a new empty one (not held until AddOrUpdateProfileTable).
	/// </summary>
	public scProfileTable GetTable(string tableKey)
	{
		scProfileTable table;
		if (m_tables.TryGetValue(tableKey, out table))
		{
			return table;
		}
		return new scProfileTable();
	}

	public void AddOrUpdateProfileTable(string tableKey, scProfileTable table)
	{
		m_tables[tableKey] = table;
	}

	/// <summary>
	/// Replaces the tables held with those of the file; no file leaves none.
	/// </summary>
	public void LoadGameDataFromFile()
	{
		m_tables.Clear();
		DataDeleted = false;

		string path = SaveFilePath;
		if (!File.Exists(path))
		{
			return;
		}

		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			string[] fields = line.Split('\t');
			string tableKey = fields[0];
			string key = fields[1];
			string type = fields[2];
			string text = fields[3];

			object value;
			switch (type)
			{
				case TYPE_INT:
					value = int.Parse(text, CultureInfo.InvariantCulture);
					break;
				case TYPE_BOOL:
					value = bool.Parse(text);
					break;
				case TYPE_DATETIME:
					value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
					break;
				default:
					value = text;
					break;
			}

			scProfileTable table;
			if (!m_tables.TryGetValue(tableKey, out table))
			{
				table = new scProfileTable();
				m_tables.Add(tableKey, table);
			}
			table.m_values[key] = value;
		}
	}

	public void SaveGameDataToFile()
	{
		StringBuilder builder = new StringBuilder();

		foreach (KeyValuePair<string, scProfileTable> table in m_tables)
		{
			foreach (KeyValuePair<string, object> entry in table.Value.m_values)
			{
				string type;
				string text;
				if (entry.Value is int)
				{
					type = TYPE_INT;
					text = ((int)entry.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (entry.Value is bool)
				{
					type = TYPE_BOOL;
					text = ((bool)entry.Value).ToString();
				}
				else if (entry.Value is DateTime)
				{
					type = TYPE_DATETIME;
					text = ((DateTime)entry.Value).ToString("o", CultureInfo.InvariantCulture);
				}
				else
				{
					type = TYPE_STRING;
					text = (string)entry.Value;
				}

				builder.Append(table.Key).Append('\t')
					.Append(entry.Key).Append('\t')
					.Append(type).Append('\t')
					.Append(text).Append('\n');
			}
		}

		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(SaveFilePath, builder.ToString(), new UTF8Encoding(false));
	}

	/// <summary>
	/// True from DeleteGameData until the next load, so the holder of the game data knows to load it afresh.
	/// </summary>
	public static bool DataDeleted { get; private set; }

	/// <summary>
	/// Removes the save file and every table held.
	/// </summary>
	public void DeleteGameData()
	{
		DataDeleted = true;
		string path = SaveFilePath;
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		m_tables.Clear();
	}
}
