using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Reads a table from Resources/Config/&lt;name&gt;: a header line of field names, then one row a line.
/// </summary>
public static class CsvLoader
{
	public const string CONFIG_PATH = "Config/";

	public static List<string[]> LoadLines(string name)
	{
		List<string[]> lines = new List<string[]>();
		foreach (string line in Resources.Load<TextAsset>(CONFIG_PATH + name).text.Split('\n'))
		{
			if (line.Trim().Length > 0)
			{
				lines.Add(line.Trim().Split(','));
			}
		}
		return lines;
	}

	/// <summary>
	/// The rows of T's table (its lines, header first), each column set to the field of its header's name.
	/// </summary>
	public static List<T> LoadRows<T>(List<string[]> lines) where T : new()
	{
		List<T> rows = new List<T>();
		for (int i = 1; i < lines.Count; i++)
		{
			T row = new T();
			for (int j = 0; j < lines[0].Length; j++)
			{
				FieldInfo field = typeof(T).GetField(lines[0][j]);
				field.SetValue(row, Convert.ChangeType(lines[i][j], field.FieldType, CultureInfo.InvariantCulture));
			}
			rows.Add(row);
		}
		return rows;
	}
}

/// <summary>
/// Item exchange table; row = item id - 50001 (50001 gold, then the materials).
/// </summary>
public class StuffExchange
{
	private static StuffExchange instance = new StuffExchange();
	private List<string[]> lines = CsvLoader.LoadLines("StuffExchange");

	public static StuffExchange Instance()
	{
		return instance;
	}

	public string Get(int row, string column)
	{
		return lines[row + 1][Array.IndexOf(lines[0], column)];
	}

	public float getFloat(int row, string column)
	{
		return float.Parse(Get(row, column), CultureInfo.InvariantCulture);
	}
}

/// <summary>
/// Stamina settings, "key,value" lines.
/// </summary>
public class StaminaConfig
{
	private static StaminaConfig instance = new StaminaConfig();
	private List<string[]> lines = CsvLoader.LoadLines("StaminaConfig");

	public static StaminaConfig Instance()
	{
		return instance;
	}

	public int getInt(string key)
	{
		return int.Parse(lines.Find(l => l[0] == key)[1]);
	}
}

/// <summary>
/// Tables keyed by their first two columns (e.g. soldier id, level), kept in file order.
/// </summary>
public class CsvDoubleKeyManager
{
	public static readonly CsvDoubleKeyManager Instance = new CsvDoubleKeyManager();
	private Dictionary<Type, object> tables = new Dictionary<Type, object>();

	public Dictionary<int, Dictionary<int, T>> GetCsv<T>() where T : new()
	{
		if (!tables.ContainsKey(typeof(T)))
		{
			Dictionary<int, Dictionary<int, T>> table = new Dictionary<int, Dictionary<int, T>>();
			List<string[]> lines = CsvLoader.LoadLines(typeof(T).Name);
			List<T> rows = CsvLoader.LoadRows<T>(lines);
			for (int i = 0; i < rows.Count; i++)
			{
				int key1 = int.Parse(lines[i + 1][0]);
				if (!table.ContainsKey(key1))
				{
					table[key1] = new Dictionary<int, T>();
				}
				table[key1][int.Parse(lines[i + 1][1])] = rows[i];
			}
			tables[typeof(T)] = table;
		}
		return (Dictionary<int, Dictionary<int, T>>)tables[typeof(T)];
	}

	public Dictionary<int, T> GetDataByType<T>(int key1) where T : new()
	{
		Dictionary<int, T> rows;
		return GetCsv<T>().TryGetValue(key1, out rows) ? rows : new Dictionary<int, T>();
	}

	public T GetData<T>(int key1, int key2) where T : new()
	{
		return GetDataByType<T>(key1)[key2];
	}
}

/// <summary>
/// Tables keyed by their first column, kept in file order.
/// </summary>
public class CsvManager
{
	public static readonly CsvManager CfgShop = new CsvManager();
	private Dictionary<Type, object> tables = new Dictionary<Type, object>();

	public Dictionary<int, T> GetCsv<T>() where T : new()
	{
		if (!tables.ContainsKey(typeof(T)))
		{
			Dictionary<int, T> table = new Dictionary<int, T>();
			List<string[]> lines = CsvLoader.LoadLines(typeof(T).Name);
			List<T> rows = CsvLoader.LoadRows<T>(lines);
			for (int i = 0; i < rows.Count; i++)
			{
				table[int.Parse(lines[i + 1][0])] = rows[i];
			}
			tables[typeof(T)] = table;
		}
		return (Dictionary<int, T>)tables[typeof(T)];
	}
}

public class TemplateMilitary
{
	public int Id;
	public int Level;
	public string Name;
	public string Descript;
	public string Icon;
	public int Life;
	public int Attack;
	public int Defend;
	public int StuffID;
	public int StuffUpgrade;
	public int GoldUnit;
	public int GetDiamondNeed;
	public int UnlockLevel;
	public int PrevMililtaryUnlock;
	public int PrevMilitaryId;
	public int PrevMilitaryLevel;
	public int PrevMilitaryUnlockLvl;
}

public class TemplateAchievement
{
	public int Group;
	public int Id;
	public int m_Level;
	// "condition type;key;threshold"
	public string getStr;
}

public class EffectProp
{
	public int Id;
	public int Level;
	// Prerequisites of the next level: "itemId;count;itemId;count"
	public string bylearned;
}

public class FirstRechargeConfig
{
	public int Id;
	public int Index;
	public string texture;
	public int number;
	public string privilegeItemId;
}

public class TemplateShop
{
	public string Id;
	public string texture;
	// "count;price" pairs; for gift packs "pack id;price"
	public string items;
	public int moneyType;
	public string strategy;
	public string privilegeRank;
}
