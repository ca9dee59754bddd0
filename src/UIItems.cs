using System;
using UnityEngine;

/// <summary>
/// One level of the level select; its index is the level's star pref key.
/// </summary>
public class UIItemLevel : MonoBehaviour
{
	public int m_nIndex;
}

/// <summary>
/// A selectable soldier in a list, with its lock mark.
/// </summary>
public class AttackSelect : MonoBehaviour
{
	public UISprite icon;
	public GameObject selectObj;
	public GameObject objlock;
	private int id;

	public void Init(int id, int def, string icon, bool iscost, int unlockLevel, int n)
	{
		this.id = id;
		this.icon.spriteName = icon;
		Selected(id == def);
	}

	public int GetId()
	{
		return id;
	}

	public void Selected(bool bSelected)
	{
		selectObj.SetActive(bSelected);
	}
}

/// <summary>
/// A number shown on the label of the same object.
/// </summary>
public class UpdateNum : MonoBehaviour
{
	public void SetCount(int count)
	{
		GetComponent<UILabel>().text = count.ToString();
	}
}

/// <summary>
/// One item of a gift pack: icon and count.
/// </summary>
public class GiftItem : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	public void Init(string texture, string text)
	{
		icon.spriteName = texture;
		label.text = text;
	}
}

/// <summary>
/// A click on the object calls the handler with the object and the number it was given.
/// </summary>
public class UIBtnListener : MonoBehaviour
{
	private Action<GameObject, int> handler;
	private int param;

	public static UIBtnListener Get(GameObject go)
	{
		return go.GetComponent<UIBtnListener>() ?? go.AddComponent<UIBtnListener>();
	}

	public void SetClickListener(Action<GameObject, int> handler, int param)
	{
		this.handler = handler;
		this.param = param;
	}

	void OnClick()
	{
		if (handler != null)
		{
			handler(gameObject, param);
		}
	}
}
