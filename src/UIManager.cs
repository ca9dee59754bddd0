/*
 * Windows are created on first show and cached by WindowID, so each exists once and is reused.
 * ShowWindow moves a window to the end of the shown list and, for a HideOther window, first hides
 * every other Normal window. HideWindow takes a window off that list, and Update's Escape handling
 * searches it backwards to pick what to close. Awake must run before any show, since it sets the
 * instance and builds the type roots; Start then opens the main menu. The message box is kept
 * apart from the window lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI root. Loads each window's prefab from Resources ("UIPrefab/" + its WindowID) the first time
/// it is shown, under the root of its window type, and keeps the order in which windows were shown
/// for the back key.
/// </summary>
public class UIManager : MonoBehaviour
{
	public const string WINDOW_PREFAB_PATH = "UIPrefab/";
	public const string MESSAGE_BOX_PATH = "UserInterface/Prefab/MessageBox";

	/// <summary>
	/// Set in Awake; GetInstance returns null before that.
	/// </summary>
	private static UIManager instance;

	public SkeletonDataAsset[] mHeroAnimations;	// 英雄动画, 按小兵id顺序

	private Dictionary<WindowID, UIBaseWindow> allWindows = new Dictionary<WindowID, UIBaseWindow>();
	/// <summary>
	/// Ordered oldest to newest shown; ShowWindow keeps each window in it at most once.
	/// </summary>
	private List<UIBaseWindow> shownWindows = new List<UIBaseWindow>();
	/// <summary>
	/// One child transform per UIWindowType, named like "NormalRoot", built in Awake.
	/// </summary>
	private Dictionary<UIWindowType, Transform> roots = new Dictionary<UIWindowType, Transform>();
	private GameObject messageBox;

	public static UIManager GetInstance()
	{
		return instance;
	}

	public int WinWidth
	{
		get { return Screen.width; }
	}

	public int WinHeight
	{
		get { return Screen.height; }
	}

	void Awake()
	{
		instance = this;
		foreach (UIWindowType type in Enum.GetValues(typeof(UIWindowType)))
		{
			GameObject root = new GameObject(type + "Root");
			root.transform.parent = transform;
			roots[type] = root.transform;
		}
	}

	void Start()
	{
		ShowWindow(WindowID.WindowID_MainMenu);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The newest window that is still active and not NoNeedBack; its return logic gets the
			// key first, and only if that declines is the window hidden.
			UIBaseWindow top = shownWindows.FindLast(w => w.gameObject.activeSelf && w.windowData.m_UIWindowShowMode != UIWindowShowMode.NoNeedBack);
			if (top != null && !top.ExecuteReturnLogic())
			{
				HideWindow(top.windowID);
			}
		}
	}

	public Transform GetTargetRoot(UIWindowType type)
	{
		return roots[type];
	}

	public UIBaseWindow GetGameWindow(WindowID id)
	{
		UIBaseWindow window;
		allWindows.TryGetValue(id, out window);
		return window;
	}

	public void ShowWindow(WindowID id, ShowWindowData data = null)
	{
		UIBaseWindow window = GetGameWindow(id);
		if (window == null)
		{
			GameObject go = Instantiate(Resources.Load<GameObject>(WINDOW_PREFAB_PATH + id));
			window = go.GetComponent<UIBaseWindow>();
			// The parent root follows the window data the copy set up during its Awake, so a Fixed
			// window such as the top bar lands under the Fixed root.
			go.transform.parent = GetTargetRoot(window.windowData.m_UIWindowType);
			allWindows[id] = window;
		}
		if (window.windowData.m_UIWindowShowMode == UIWindowShowMode.HideOther)
		{
			// Iterates a copy because HideWindow removes entries from shownWindows during the
			// loop.
			foreach (UIBaseWindow other in shownWindows.ToArray())
			{
				// Only Normal windows are hidden; Fixed and PopUp windows stay up.
				if (other != window && other.windowData.m_UIWindowType == UIWindowType.Normal)
				{
					HideWindow(other.windowID);
				}
			}
		}
		// Remove then Add moves an already shown window to the end without duplicating it.
		shownWindows.Remove(window);
		shownWindows.Add(window);
		window.ShowWindow(data == null ? null : data.contextObj);
	}

	public void HideWindow(WindowID id)
	{
		UIBaseWindow window = GetGameWindow(id);
		if (window != null)
		{
			shownWindows.Remove(window);
			window.HideWindow(null);
		}
	}

	public void ShowDiamondExchange(int diamond, int[] stuffCount, string[] stuffIcon, UIEventListener.VoidDelegate onConfirm)
	{
		ShowWindow(WindowID.WindowID_DiamondExchange);
		// The cast relies on the DiamondExchange prefab carrying a UIDiamondExchange.
		UIDiamondExchange exchange = (UIDiamondExchange)GetGameWindow(WindowID.WindowID_DiamondExchange);
		exchange.InitInfo(diamond, stuffCount, stuffIcon);
		exchange.SetBtnCallBack(onConfirm);
	}

	public void ShowMessageBox(string text, string button, UIEventListener.VoidDelegate onClick)
	{
		ShowMessageBox(text, button, onClick, null, null, string.Empty);
	}

	/// <summary>
	/// One message box under the PopUp root; a button with no handler is hidden.
	/// </summary>
	public void ShowMessageBox(string text, string button1, UIEventListener.VoidDelegate onClick1, string button2, UIEventListener.VoidDelegate onClick2, string title)
	{
		if (messageBox == null)
		{
			// Created once under the PopUp root and reused by every later call.
			messageBox = NGUITools.AddChild(GetTargetRoot(UIWindowType.PopUp).gameObject, Resources.Load<GameObject>(MESSAGE_BOX_PATH));
		}
		messageBox.SetActive(true);
		GameUtility.FindDeepChild<UILabel>(messageBox, "title").text = title;
		GameUtility.FindDeepChild<UILabel>(messageBox, "text").text = text;
		SetMessageButton("Btn1", button1, onClick1);
		SetMessageButton("Btn2", button2, onClick2);
	}

	private void SetMessageButton(string path, string text, UIEventListener.VoidDelegate onClick)
	{
		GameObject button = GameUtility.FindDeepChild(messageBox, path).gameObject;
		button.SetActive(onClick != null);
		GameUtility.FindDeepChild<UILabel>(button, "Label").text = text;
		UIEventListener.Get(button).onClick = onClick;
	}

	public void CloseMessageBox(Action callback = null)
	{
		if (messageBox != null)
		{
			messageBox.SetActive(false);
		}
		if (callback != null)
		{
			callback();
		}
	}
}
