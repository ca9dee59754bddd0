using System;
using UnityEngine;

public enum WindowID
{
	WindowID_Loading,
	WindowID_MainMenu,
	WindowID_Level,
	WindowID_TopBar,
	WindowID_Service,
	WindowID_Set,
	WindowID_UIAchievements,
	WindowID_Activity,
	WindowID_Lottery,
	WindowID_Shop,
	WindowID_FirstRecharge,
	WindowID_VipPanel,
	WindowID_Study,
	WindowID_MilitaryUpgrade,
	WindowID_DiamondExchange,
	WindowID_Strategy,
	WindowID_Guidance10,
	WindowID_Game,
}

public enum UIWindowType
{
	Normal,
	// Stays up when a HideOther window shows (the top bar).
	Fixed,
	PopUp,
}

public enum UIWindowShowMode
{
	DoNothing,
	HideOther,
	// Never the window that the back key returns from.
	NoNeedBack,
}

public enum UIWindowColliderMode
{
	None,
	WithBg,
}

public class UIWindowData
{
	public UIWindowType m_UIWindowType = UIWindowType.Normal;
	public UIWindowShowMode m_UIWindowShowMode = UIWindowShowMode.DoNothing;
	public UIWindowColliderMode m_UIWindowColliderMode = UIWindowColliderMode.None;
}

public class ShowWindowData
{
	public bool m_bNeedStatus;
	// Handed to the window's ShowWindow: shop tab id, strategy index, soldier id.
	public object contextObj;
}

public interface IWindowAnimation
{
	void EnterAnimation(EventDelegate.Callback callback);
	void QuitAnimation(EventDelegate.Callback callback);
	void ResetAnimation();
}

public class UIBaseWindow : MonoBehaviour
{
	public WindowID windowID;
	public UIWindowData windowData;
	public bool bIsAniming;
	private Func<bool> returnLogic;

	protected void Awake()
	{
		InitWindowOnAwake();
	}

	public virtual void InitWindowOnAwake()
	{
		// A window that set its data before calling here keeps it.
		if (windowData == null)
		{
			InitWindowData();
		}
	}

	public virtual void InitWindowData()
	{
		windowData = new UIWindowData();
	}

	public virtual void ShowWindow(object data = null)
	{
		gameObject.SetActive(true);
	}

	public virtual void HideWindow(Action callback)
	{
		gameObject.SetActive(false);
		if (callback != null)
		{
			callback();
		}
	}

	public void RegisterReturnLogic(Func<bool> logic)
	{
		returnLogic = logic;
	}

	// False when the window has no return logic, or its logic did not handle the back key.
	public bool ExecuteReturnLogic()
	{
		return returnLogic != null && returnLogic();
	}
}
