/*
 * Drives the level-selection screen. On awake it finds its child widgets by path, sets up the drag
 * panel's clip range once per process, and wires each button to open another window; the military
 * and activity buttons instead show a message box until progress allows them. Each ShowWindow
 * moves several effects onto the Military layer, rebuilds the level list through UpdateLevel and
 * recomputes the military, achievement and study hint flags from PlayerPrefs and CSV tables. A
 * static mode flag, toggled by the mode button and read through IsGeneral, decides whether star
 * totals come from the normal keys or from keys offset by 2000.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core.MVC;

public class UILevelWindow: UIBaseWindow
{
	/// <summary>
	/// Assigned in the inspector. Entry i covers levels up to (i + 1) * 10 and stays shown while
	/// maxLevelID is below that bound. For example, maxLevelID 25 hides entries 0 and 1, because 10
	/// and 20 are not above 25, and shows entry 2 onward.
	/// </summary>
	public GameObject[] bestPassFlag;	// 最佳通关旗帜
	private GameObject dragBack;
	/// <summary>
	/// Static, so the clip-range and scroll-bar setup in InitWindowOnAwake runs for the first
	/// instance awakened in the process and is skipped for later ones.
	/// </summary>
	private static bool m_bFirst;
	/// <summary>
	/// Static and starting true, so the chosen mode survives this window being recreated. True
	/// reads the normal star keys; false reads the keys offset by 2000.
	/// </summary>
	private static bool m_bGeneralMode = true;
	private UIScrollBar scrollBar;
	private GameObject buyMilitaryBtn;	// 购买军事
	private GameObject setBtn;
	private GameObject activityBtn;	// 活动
	private UILabel count;
	private GameObject aniObj;
	private GameObject flag;
	private GameObject shopBtn;	// 商城
	private GameObject shouChong, vip, achievementBtn, studyBtn;	// 首充,vip按钮
	private GameObject achievementFlag ,studyFlag ;	// 成就提示旗帜
	private GameObject lotteryBtn;
	private GameObject snowParticle; //雪花
	private GameObject starBG;
	private GameObject shopEffect;
	private GameObject modeBtn;
	private UISprite modeSprite;
	private GameObject difficultIcon;

	public override void InitWindowOnAwake()
	{
		this.windowID = WindowID.WindowID_Level;
		InitWindowData();
		base.InitWindowOnAwake();
		RegisterReturnLogic(RetrunPreLogic);
		
		// Child lookups use hierarchy paths relative to this window, so they must match the
		// prefab's layout.
		dragBack = GameUtility.FindDeepChild(gameObject, "DragBackground").gameObject;
		scrollBar = GameUtility.FindDeepChild<UIScrollBar>(gameObject, "Scroll Bar");

		buyMilitaryBtn = GameUtility.FindDeepChild(gameObject, "BottomRight/MilitaryBtn").gameObject;

		setBtn = GameUtility.FindDeepChild(gameObject, "BottomLeft/Set").gameObject;
		activityBtn = GameUtility.FindDeepChild(gameObject, "BottomRight/BtnActivity").gameObject;
		count = GameUtility.FindDeepChild<UILabel>(gameObject, "TopLeft/AllStar/Count");
		lotteryBtn = GameUtility.FindDeepChild(gameObject, "BottomRight/Lottery/BtnLottery").gameObject;
		aniObj = GameUtility.FindDeepChild(gameObject, "LevelAni").gameObject;
		flag = GameUtility.FindDeepChild(gameObject, "BottomRight/MilitaryBtn/flag").gameObject;
		shopBtn = GameUtility.FindDeepChild(gameObject, "BottomRight/Shop").gameObject;
		flag.SetActive(false);	// 默认不显示
		shouChong = GameUtility.FindDeepChild(gameObject, "TopRight/shouchong").gameObject;	// 首充
		achievementBtn = GameUtility.FindDeepChild (gameObject, "BottomRight/Achievements").gameObject;
		vip = GameUtility.FindDeepChild (gameObject, "TopRight/vip").gameObject;	// vip按钮
		achievementFlag = GameUtility.FindDeepChild(gameObject, "BottomRight/Achievements/flag").gameObject;
		achievementFlag.SetActive(false);	// 默认不显示
		studyFlag = GameUtility.FindDeepChild(gameObject, "BottomRight/BtnStudy/flag").gameObject;
		starBG = GameUtility.FindDeepChild(gameObject, "Star").gameObject;
		shopEffect = GameUtility.FindDeepChild(gameObject, "BottomRight/Shop/effect_shop").gameObject;
		studyBtn = GameUtility.FindDeepChild(gameObject, "BottomRight/BtnStudy").gameObject;
		difficultIcon = GameUtility.FindDeepChild(gameObject, "TopLeft/difficultIcon").gameObject;
		if (!m_bFirst)
		{
			// Clips the drag panel to the full screen size, shifts it left by its own width and
			// attaches the scroll bar. All of this happens once, guarded by m_bFirst.
			UIPanel panel = dragBack.GetComponent<UIPanel>();
			panel.clipRange = new Vector4(0, 0, UIManager.GetInstance().WinWidth, UIManager.GetInstance().WinHeight);
			dragBack.transform.localPosition = new Vector3(-panel.relativeSize.x, 0, 0);

			UIScrollView scroll = dragBack.GetComponent<UIScrollView>();
			scroll.horizontalScrollBar = scrollBar;

			m_bFirst = true;
		}

		snowParticle = GameUtility.FindDeepChild(gameObject, "DD_snow").gameObject;

		modeBtn = GameUtility.FindDeepChild(gameObject, "BottomLeft/SelModeBtn").gameObject;
		// The mode icon is the second child of the mode button. UpdateLevel swaps its sprite
		// between normal and difficult.
		modeSprite = modeBtn.transform.GetChild(1).GetComponent<UISprite>();



		// Military upgrades stay locked until ConstantFun.CanUpgradeMilitary allows them. Until
		// then a message box with a cancel button is shown, and the upgrade window is not opened.
		UIEventListener.Get(buyMilitaryBtn).onClick = delegate(GameObject go) {
			if ( !ConstantFun.CanUpgradeMilitary() )
			{
				UIManager.GetInstance().ShowMessageBox("通关[32CD32]第7关[ffffff]后才能开启", "取消", delegate(GameObject go2) {
					UIManager.GetInstance().CloseMessageBox();
				});
				return;
			}
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_MilitaryUpgrade);
		};


		UIEventListener.Get(setBtn).onClick = delegate(GameObject go) {
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Set);
		};

		UIEventListener.Get (achievementBtn).onClick = delegate(GameObject go) {
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_UIAchievements);
		};

		UIEventListener.Get (activityBtn).onClick = delegate(GameObject go) {
			// Activity opens only once GetNormalAcLevel reaches 10. Below that, the same kind of
			// message box is shown and closed by its button.
			if ( LevelManager.Instance.GetNormalAcLevel() < 10)
			{
			UIManager.GetInstance().ShowMessageBox("通关[32CD32]第10关[ffffff]后才能开启", "取消", delegate(GameObject go2) {
					UIManager.GetInstance().CloseMessageBox();
				});
				return;
			}

			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Activity);
		};

		UIEventListener.Get (lotteryBtn).onClick = delegate(GameObject go) {
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Lottery);
		};

		UIEventListener.Get (shopBtn).onClick = delegate(GameObject go) {
			UIManager.GetInstance ().ShowWindow (WindowID.WindowID_Shop);
		};

		UIEventListener.Get (shouChong).onClick = delegate(GameObject go) {
			UIManager.GetInstance ().ShowWindow (WindowID.WindowID_FirstRecharge);
		} ;

		UIEventListener.Get (vip).onClick = delegate(GameObject go) {

			UIManager.GetInstance ().ShowWindow (WindowID.WindowID_VipPanel);

		};

		// Flipping the static mode and then calling UpdateLevel refreshes the star total, the
		// difficulty icon and the mode sprite right away.
		UIEventListener.Get (modeBtn).onClick = delegate(GameObject go) {
			m_bGeneralMode = !m_bGeneralMode;
			UpdateLevel();
		};

		UIEventListener.Get (studyBtn).onClick = delegate(GameObject go) {
			UIManager.GetInstance ().ShowWindow (WindowID.WindowID_Study);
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
		base.ShowWindow(data);

		// On every show, the snow object and its direct children, the star background and the shop
		// effect are put on the Military layer. Deeper descendants of the snow object are not
		// changed.
		snowParticle.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString());
		foreach (Transform item in snowParticle.transform)
		{
			item.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString());
		}
		UpdateLevel();
		flag.SetActive(UpdateUpgradeFlag());
		achievementFlag.SetActive (IsShowAchievementFlag ());
		studyFlag.SetActive(IsShowStudyFlag());
		// The first-recharge button stays visible unless the FirstRecharge preference equals 2.
		// The VIP button shows only while the VIP preference is 0, which is also the default when
		// unset.
		shouChong.SetActive (PlayerPrefs.GetInt ("FirstRecharge", 0) != 2);
		vip.SetActive (PlayerPrefs.GetInt ("VIP", 0) == 0);

		if ( PlayerPrefs.GetInt ("ActivityGuidance", 0) == 0 &&  LevelManager.Instance.maxLevelID == 10 )
		{
			// 如果进入关卡选择界面 活动引导没完成，同时最大解锁关卡为10则显示
			NotifyManager.RaiseEvent(EventTypes.ShowGameResult,2);
		}

		starBG.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString());
		shopEffect.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString());
	}		

	private bool RetrunPreLogic()
	{
		// Back navigation from this screen opens the main menu.
		UIManager.GetInstance().ShowWindow(WindowID.WindowID_MainMenu);
		return true;
	}

	/// <summary>
	/// Items are numbered 0, 1, 2… in the order GetComponentsInChildren returns them. That index is
	/// both the PlayerPrefs star key and the value compared with maxLevelID to place the
	/// current-level animation.
	/// </summary>
	public void UpdateLevel()
	{
		//根据最大关卡数量分10关
		UIItemLevel[] itemLevel = dragBack.GetComponentsInChildren<UIItemLevel>();
		int num = 0;
		int starCount = 0;
		foreach (UIItemLevel item in itemLevel)
		{
			item.m_nIndex = num++;
			// The animation object is reparented under the item whose index equals maxLevelID and
			// centred on it. If no item matches, it stays where it was.
			if (LevelManager.Instance.maxLevelID == item.m_nIndex)
			{
				aniObj.transform.parent = item.gameObject.transform;
				aniObj.transform.localPosition = Vector3.zero;
			}
			int key;
			if ( IsGeneral() )
			{
				key = item.m_nIndex;
			}
			else 
			{
				// Difficult mode reads stars from keys offset by 2000. For example, item 5 reads
				// key "2005" instead of "5"; missing keys count as 0.
				key = 2000 + item.m_nIndex;
			}

			starCount += PlayerPrefs.GetInt(key.ToString(), 0);

		}
		// The scroll position is the max level as a fraction of the item count. For example,
		// maxLevelID 30 with 60 items gives 0.5.
		scrollBar.scrollValue = (float)LevelManager.Instance.maxLevelID / itemLevel.Length;
		count.text = starCount.ToString();
		// 更新最佳通关旗帜
		for (int i = 0; i < bestPassFlag.Length; i++)
		{
			//表示还没到当前最佳通关
			bestPassFlag[i].SetActive((i + 1) * 10 > LevelManager.Instance.maxLevelID);
		}

		difficultIcon.SetActive(!m_bGeneralMode);
		modeSprite.spriteName = m_bGeneralMode ? "normal" : "difficult";
	}

	// 军事升级标记
	private bool UpdateUpgradeFlag()
	{
		// Checks each ID in this fixed range. The max grade is the number of CSV rows for the ID,
		// and the current grade comes from the "<id>level" preference, defaulting to 1.
		for (int i = 10010001; i <= 10010008; i++)
		{
			int nMaxLevel = CsvDoubleKeyManager.Instance.GetDataByType<TemplateMilitary>(i).Count;
			int nGradeLevel = PlayerPrefs.GetInt(i.ToString() + "level", 1);
			if (nGradeLevel >= nMaxLevel)
			{	// 如果已经完全升级则跳过
				continue;
			}
			// 没有达到最高等级
			TemplateMilitary nextTemplate = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(i, nGradeLevel + 1);
			// Requirements come from the next grade's row, not the current one.
			int unlockLevel = nextTemplate.PrevMililtaryUnlock;
			int unlockID = nextTemplate.PrevMilitaryId;
			int unlockNumByentrance = nextTemplate.PrevMilitaryLevel;

			int unlockEnd = nextTemplate.PrevMilitaryUnlockLvl;

			// The level gate compares maxLevelID + 1 with the unlock value, so maxLevelID 4 passes
			// an unlock value of 5. After that, the value stored under key 50001 and the stored
			// value of the prerequisite ID must both meet the row's thresholds. The first ID that
			// qualifies returns true.
			if (nGradeLevel < nMaxLevel && LevelManager.Instance.maxLevelID + 1 >= unlockLevel)
			{
				int checkpointStar = PlayerPrefs.GetInt(50001.ToString(), 0);
				int unlockCount = PlayerPrefs.GetInt(unlockID.ToString(),0);		// 前置解锁物品需要的层级
				if (checkpointStar >= unlockEnd && unlockCount >= unlockNumByentrance)
				{	// 如果星数达到升级要求，则弹出提示
					return true;
				}
			}
		}
		
		return false;
	}

	private bool IsShowAchievementFlag()
	{
		// Scans achievement types 1 to 3. It returns true at the first entry whose "Ach" + m_Level
		// preference is 0 or below and whose condition is already met.
		for(int i = 1; i <= 3; i++)
		{
			int num = 0;
			Dictionary<int,TemplateAchievement> dic = CsvDoubleKeyManager.Instance.GetDataByType<TemplateAchievement>(i);
			Dictionary<int,TemplateAchievement>.Enumerator dicEnum = dic.GetEnumerator();
			for(;num < dic.Count && dicEnum.MoveNext(); num ++)
			{
				int level = PlayerPrefs.GetInt("Ach" + dicEnum.Current.Value.m_Level, 0);
				if(level > 0)
					continue;
				// getStr has the form "type;key;threshold". cond[0] picks the case below and
				// cond[2] is the threshold; types outside 1 to 7 never match.
				string[] cond = dicEnum.Current.Value.getStr.Split(';');
				switch(int.Parse(cond[0]))
				{
				case 1:	//指定关/章星星数
					if(PlayerPrefs.GetInt(cond[1], 0) >= int.Parse(cond[2]))
						return true;
					break;
				case 2:	//武器升级
					int levCum = PlayerPrefs.GetInt(cond[1] + "level", 1);
					if(levCum >= int.Parse(cond[2]))
						return true;
					break;
				case 3://指定物品使用次数
					int useCum = PlayerPrefs.GetInt(cond[1]+"use", 0);
					if(useCum >= int.Parse(cond[2]))
						return true;
					break;
				case 4://总星数
					int cnt = 0;
					// Sums the stars stored under keys 0 up to and including GetMaxLevel.
					for(int j = 0;j <= LevelManager.Instance.GetMaxLevel();j ++)
					{
						cnt += PlayerPrefs.GetInt(j.ToString(), 0);
					}
					if(cnt >= int.Parse(cond[2]))
						return true;
					break;
				case 5://困难模式总星数
					cnt = 0;
					for(int j = 0;j <= LevelManager.Instance.GetMaxLevel();j ++)
					{
						cnt += PlayerPrefs.GetInt((j + 2000).ToString(), 0);
					}
					if(cnt >= int.Parse(cond[2]))
						return true;
					break;
				case 6://指定关卡星数
					// The configured level number is one-based while star keys are zero-based. So
					// "6;5;3" reads key "4" and needs at least 3.
					cnt = PlayerPrefs.GetInt((int.Parse(cond[1]) - 1).ToString(), 0);
					if(cnt >= int.Parse(cond[2]))
						return true;
					break;
				case 7://困难模式指定关卡星数
					// Same as case 6 but with the 2000 difficult-mode offset, so "7;5;3" reads key
					// "2004".
					cnt = PlayerPrefs.GetInt((int.Parse(cond[1]) - 1 + 2000).ToString(), 0);
					if(cnt >= int.Parse(cond[2]))
						return true;
					break;
				}

			}

		}
		return false;
	}

	private bool IsShowStudyFlag()
	{
		// Returns true as soon as any EffectProp below its max level has no remaining weighted
		// shortfall at its current level. The current level is read from the preference under its
		// key, defaulting to 1.
		var allData = CsvDoubleKeyManager.Instance.GetCsv<EffectProp>();
		var enumerator = allData.GetEnumerator ();
		while (enumerator.MoveNext()) {
			int lv = PlayerPrefs.GetInt (enumerator.Current.Key.ToString(), 1);
			int maxLv = CsvDoubleKeyManager.Instance.GetDataByType<EffectProp> (enumerator.Current.Key).Count;
			if (lv >= maxLv) continue;
			float ratio = 0f;
			EffectProp prop = CsvDoubleKeyManager.Instance.GetData<EffectProp> (enumerator.Current.Key, lv);
			// bylearned holds key;needed pairs. Each shortfall is multiplied by the StuffExchange
			// ratio at index key − 50001 and added to the sum. For example, needing 3 with 1
			// stored adds 2 × that ratio.
			string[] conds = prop.bylearned.Split (';');
			for ( int num = 0,maxNum = conds.Length; num < maxNum; num += 2) {
				int need = int.Parse (conds [num + 1]);
				int haveLearned = PlayerPrefs.GetInt (conds [num], 0);
				if (need > haveLearned) {
					int more = need - haveLearned;
					float currentRatio = more * StuffExchange.Instance ().getFloat (int.Parse (conds [num]) - 50001, "ratio");
					ratio += currentRatio;
				}
			}
			// When every requirement is met, no shortfall is added and the sum stays 0, which
			// passes this check.
			if (ratio <= 0f) {
				return true;			}
		}
		return false;
	}


	/// <summary>
	/// Static, so other code can read the current mode without a window reference.
	/// </summary>
	public static bool IsGeneral()
	{
		return m_bGeneralMode;
	}

	/// <summary>
	/// Refreshes only the three hint flags, without the layer changes or the level rebuild that
	/// ShowWindow also performs.
	/// </summary>
	public void UpdateAchievementFlag()
	{
		flag.SetActive(UpdateUpgradeFlag());
		achievementFlag.SetActive(IsShowAchievementFlag());
		studyFlag.SetActive(IsShowStudyFlag());
	}
}
