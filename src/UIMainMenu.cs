/*
 * Runs the main menu. On awake it finds its buttons by path, hides the more-games, about and edit
 * buttons, and wires the start, edit and customer-service clicks. Start opens the level window
 * with the status flag set, together with the top bar. Showing the menu activates it, hides the
 * top bar and puts its effect children and star background on the Military layer; back quits the
 * application.
 */
using UnityEngine;
using Core.MVC;

public class UIMainMenu : UIBaseWindow
{
	GameObject startBtn;
	GameObject activityBtn;
	GameObject moreGameBtn;
	GameObject aboutBtn;
	GameObject kfBtn;
	GameObject ssq;
	GameObject starBG;

	public override void InitWindowOnAwake()
	{
		this.windowID = WindowID.WindowID_MainMenu;
		base.InitWindowOnAwake();

		InitWindowData();
		RegisterReturnLogic(RetrunPreLogic);

		startBtn = GameUtility.FindDeepChild(gameObject, "Start").gameObject;
		activityBtn = GameUtility.FindDeepChild(gameObject, "Edit").gameObject;
		moreGameBtn = GameUtility.FindDeepChild(gameObject, "MoreGame").gameObject;
		aboutBtn = GameUtility.FindDeepChild(gameObject, "About").gameObject;
		kfBtn = GameUtility.FindDeepChild(gameObject, "bottomRight/kefu").gameObject;
		ssq = GameUtility.FindDeepChild(gameObject, "Sprite/Effect1").gameObject;
		starBG = GameUtility.FindDeepChild(gameObject, "Star").gameObject;

		UIEventListener.Get(startBtn).onClick = delegate(GameObject go) {

			ShowWindowData data = new ShowWindowData();
			data.m_bNeedStatus = true;
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Level, data);
			UIManager.GetInstance().ShowWindow (WindowID.WindowID_TopBar);
			ManagerSound.Instance.PlaySound(UISound.UI_Click_Enter);

			// While GetNormalAcLevel is 0, every press of start sets the preference under key
			// 55001 to the "max" value from StaminaConfig.
			if ( LevelManager.Instance.GetNormalAcLevel() == 0 )
			{
				PlayerPrefs.SetInt(55001.ToString(),StaminaConfig.Instance().getInt("max"));
			}


		};

		moreGameBtn.SetActive(false);
		aboutBtn.SetActive(false);

		activityBtn.SetActive(true);
		activityBtn.SetActive (false);
		// Clicking raises a scene-change event to the castle edit scene, with an empty string as
		// the second argument.
		UIEventListener.Get(activityBtn).onClick = delegate(GameObject go) {
			// 活动编辑关卡
			NotifyManager.RaiseEvent(EventTypes.ChangeSceneBegin, SceneNames.SceneCastleEdit, string.Empty);
		};

		UIEventListener.Get (kfBtn).onClick = delegate (GameObject go) {
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Service);
		};
	}
	
	public override void InitWindowData()
	{
		base.InitWindowData();
		windowData.m_UIWindowType = UIWindowType.Normal;
		windowData.m_UIWindowShowMode = UIWindowShowMode.HideOther;
		windowData.m_UIWindowColliderMode = UIWindowColliderMode.None;
	}
	
	public override void ShowWindow(object data = null)
	{
		// Activates the window directly and hides the top bar that the start button opens. Only
		// direct children of the effect object get the Military layer.
		this.gameObject.SetActive (true);
		UIManager.GetInstance().HideWindow (WindowID.WindowID_TopBar);

		foreach (Transform item in ssq.transform)
		{
			item.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString());
		}

		starBG.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString());
	}

	private bool RetrunPreLogic()
	{
		// Back from the main menu quits the application.
		Application.Quit();
		return true;
	}
}
