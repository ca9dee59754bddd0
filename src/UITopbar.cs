using UnityEngine;
using Core.MVC;

/// <summary>
/// Top bar with the diamond ("50000") and gold ("50001") counts. It is a Fixed window, so HideOther
/// windows leave it up; the main menu hides it itself.
/// </summary>
public class UITopbar : UIBaseWindow
{
	private UILabel diamondCount;
	private UILabel goldCount;

	public override void InitWindowOnAwake()
	{
		this.windowID = WindowID.WindowID_TopBar;
		base.InitWindowOnAwake();

		diamondCount = GameUtility.FindDeepChild<UILabel>(gameObject, "Diamond/count");
		goldCount = GameUtility.FindDeepChild<UILabel>(gameObject, "Gold/count");
		NotifyManager.AddEventListener(EventTypes.GoldUpdate, UpdateGold);
	}

	public override void InitWindowData()
	{
		base.InitWindowData();
		windowData.m_UIWindowType = UIWindowType.Fixed;
		windowData.m_UIWindowShowMode = UIWindowShowMode.NoNeedBack;
	}

	public override void ShowWindow(object data = null)
	{
		base.ShowWindow(data);
		SetDiamondCount(PlayerPrefs.GetInt("50000", 0));
		UpdateGold();
	}

	public void SetDiamondCount(int count)
	{
		diamondCount.text = count.ToString();
	}

	private void UpdateGold(params object[] args)
	{
		goldCount.text = PlayerPrefs.GetInt("50001", 0).ToString();
	}
}
