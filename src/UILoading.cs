/*
 * Registers the loading window under its window ID, with a show mode that needs no back entry.
 */
using UnityEngine;

public class UILoading : UIBaseWindow 
{
	public override void InitWindowOnAwake()
	{
		this.windowID = WindowID.WindowID_Loading;
		base.InitWindowOnAwake();
		InitWindowData();
	}
	
	public override void InitWindowData()
	{
		base.InitWindowData();
		windowData.m_UIWindowShowMode = UIWindowShowMode.NoNeedBack;
	}
}
