using System;
using System.Collections.Generic;
using UnityEngine;

public static class ConstantFun
{
	/// <summary>
	/// Soldier upgrade opens once level 7 is cleared.
	/// </summary>
	public static bool CanUpgradeMilitary()
	{
		return LevelManager.Instance.GetNormalAcLevel() >= 7;
	}

	public static string GetItemIcon(int itemId)
	{
		return StuffExchange.Instance().Get(itemId - 50001, "icon");
	}

	/// <summary>
	/// Bombs (40000) and ice bombs (40001) are the items used in a game.
	/// </summary>
	public static bool IsMissile(int itemId)
	{
		return itemId == 40000 || itemId == 40001;
	}
}

public static class GameUtility
{
	/// <summary>
	/// The first object at path ("a/b/c") below go or below any of its descendants.
	/// </summary>
	public static Transform FindDeepChild(GameObject go, string path)
	{
		Transform found = go.transform.Find(path);
		foreach (Transform child in go.transform)
		{
			if (found != null)
			{
				break;
			}
			found = FindDeepChild(child.gameObject, path);
		}
		return found;
	}

	public static T FindDeepChild<T>(GameObject go, string path)
	{
		return FindDeepChild(go, path).GetComponent<T>();
	}

	public static void ApplyAllItem<T>(this List<T> list, Action<T> action)
	{
		list.ForEach(action);
	}
}

public static class SceneNames
{
	public const string SceneCastleEdit = "SceneCastleEdit";
}

public enum Layers
{
	UI,
	Military,
}

// As numbered in the shop table's moneyType column.
public enum MoneyType
{
	MT_Rmb = 1,
	MT_Diamond = 2,
}
