/*
 * Military upgrade screen that lists eight units, shows the selected unit's stats and next-level
 * gains, and spends material and gold stored in PlayerPrefs to raise its level. Awake builds one
 * list item per id and routes clicks to BtnClick, which records mSelectHero, refreshes the panel
 * through UpdateMilitaryInfo and plays the unit's skeleton animation. UpgradeMilitary pays
 * directly when both resources suffice; otherwise it opens the diamond exchange and pays inside
 * its confirm callback. Both paths end in UpgradeSucceed, which raises the saved level and
 * refreshes the panel and the items.
 */
using UnityEngine;
using Core.MVC;
using System.Collections.Generic;

public class UIMilitaryUpgrade : UIBaseWindow
{
	public GameObject UpgradeItem;



	private UIGrid mUIgrid;
    private SkeletonAnimation mHeroAnimation;
    private List<GameObject> mUpgradeItems;

    private GameObject mUpgradeBtn;
    private GameObject mUpgradeObj;
    private GameObject mAttackMove;
    private GameObject mMilitaryEffect;

    /// <summary>
    /// Id of the selected unit; it stays 0 until a list item is clicked, and the upgrade button
    /// only shows a prompt while it is 0.
    /// </summary>
    private int mSelectHero;

    private UILabel mHeroName;
    private UILabel mDescript;
    private UpdateNum mLife;
    private UpdateNum mAttack;
    private UpdateNum mDefend;
    private UILabel mLifeUpdate;
    private UILabel mAttackUpdate;
    private UILabel mDefendUpdate;
    private UpdateNum mStuffCount1;
    private UpdateNum mStuffCount2;
    private UpdateNum mStuffCount3;
    private UISprite mStuffIcon;
    private UILabel mStuffLabel;
    private UILabel mGoldLabel;
    private UILabel mLevel;
    private UISprite mMilitaryIcon;
    private GameObject mCloseBtn;
	private GameObject btnGoto;

	public override void InitWindowOnAwake ()
	{
		base.InitWindowOnAwake ();

		InitWindowData();
		windowID = WindowID.WindowID_MilitaryUpgrade;
        RegisterReturnLogic(RetrunPreLogic);
        mUpgradeItems = new List<GameObject>();//记录所有升级的对象

        mUIgrid = GameUtility.FindDeepChild<UIGrid>(this.gameObject, "Bottom/MilitaryList");//列表

        // The upgrade animation prefab is parented to this window and stays hidden until BtnClick
        // selects a unit.
        mUpgradeObj = ToolSingleton<Core.Asset.AssetPrefabFactory>.GetInstance ().GetAsset("Military/Prefab/Upgrade");
		mUpgradeObj.transform.parent = transform;//英雄升级动画资源
		mHeroAnimation =  GameUtility.FindDeepChild<SkeletonAnimation>(mUpgradeObj, "SkeletonAnimation");//英雄动画
        mMilitaryEffect = GameUtility.FindDeepChild(mUpgradeObj, "luoxuan01").gameObject;//英雄升级光效
        mUpgradeObj.SetActive(false);
        mMilitaryEffect.SetActive(false);
        mUpgradeBtn = GameUtility.FindDeepChild(this.gameObject, "upgradeBtn").gameObject;//升级按钮
        mAttackMove = GameUtility.FindDeepChild(this.gameObject, "MoveBtn").gameObject;//播放动画按钮
        mHeroName = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/name");//英雄名字
        mHeroName.text = string.Empty;
        mLevel = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/level");//英雄等级
        mLevel.text = string.Empty;
        mDescript = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/description");//英雄简介
        mDescript.text = string.Empty;
		mLife = GameUtility.FindDeepChild<UpdateNum>(this.gameObject, "Center/life");//生命值
        mAttack = GameUtility.FindDeepChild<UpdateNum>(this.gameObject, "Center/attack");//攻击力
        mDefend = GameUtility.FindDeepChild<UpdateNum>(this.gameObject, "Center/defense");//防御力

        mLifeUpdate = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/right_life/num");//生命值增幅
        mLifeUpdate.text = string.Empty;
        mAttackUpdate = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/right_attack/num");//攻击力增幅
        mAttackUpdate.text = string.Empty;
        mDefendUpdate = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/right_defense/num");//防御力增幅
        mDefendUpdate.text = string.Empty;


        mStuffCount1 = GameUtility.FindDeepChild<UpdateNum>(this.gameObject, "Top/Stuff1");//物资1数量
        mStuffCount2 = GameUtility.FindDeepChild<UpdateNum>(this.gameObject, "Top/Stuff2");//物资2数量
        mStuffCount3 = GameUtility.FindDeepChild<UpdateNum>(this.gameObject, "Top/Stuff3");//物资3数量
        mStuffIcon = GameUtility.FindDeepChild<UISprite>(this.gameObject, "Center/stuffIcon");//升级所需的材料
        mStuffLabel = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/stuffIcon/stuffCount");
        mGoldLabel = GameUtility.FindDeepChild<UILabel>(this.gameObject, "Center/goldIcon/goldCount");
		btnGoto = GameUtility.FindDeepChild(this.gameObject, "Center/goto").gameObject;
        mMilitaryIcon = GameUtility.FindDeepChild<UISprite>(this.gameObject, "Center/icon");
        mCloseBtn = GameUtility.FindDeepChild(this.gameObject, "Center/close").gameObject;

        ///实例化所有英雄
        for (int i = 10010001; i <= 10010008; i++)
        {
            GameObject tmpValue = NGUITools.AddChild(this.mUIgrid.gameObject, UpgradeItem);
            tmpValue.SetActive(true);
            UpgradeItem tmpup = tmpValue.GetComponent<UpgradeItem>();

            TemplateMilitary temp = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(i, 1);
            int stuffId = temp.StuffID;
            tmpup.Init(i, 0, temp.Icon, false, temp.UnlockLevel, stuffId);

            // The item's id comes back as the msg argument of BtnClick.
            UIBtnListener.Get(tmpValue).SetClickListener(BtnClick, i);
            mUpgradeItems.Add(tmpValue);
        }
        mUIgrid.Reposition();
        UIEventListener.Get(mUpgradeBtn).onClick = (go) =>
        {
            if (mSelectHero > 0)
            {
                UpgradeMilitary();
            }
            else
            {
                UIManager.GetInstance().ShowMessageBox( "请先选择要升级的小兵", "确定", (tmpValue) =>
                {
                    UIManager.GetInstance().CloseMessageBox(null);
                });
            }
        };
        UIEventListener.Get(mAttackMove).onClick = (go) =>
        {
            mHeroAnimation.state = "move";
        };
		UIEventListener.Get(btnGoto).onClick = (go)=>{
			UIManager.GetInstance().ShowWindow(WindowID.WindowID_Activity);
		};
        UIEventListener.Get(mCloseBtn).onClick = (go) =>
        {
           RetrunPreLogic();
        };
	}

	public override void InitWindowData ()
	{
		base.InitWindowData ();

		windowData.m_UIWindowShowMode = UIWindowShowMode.HideOther;
		windowData.m_UIWindowType = UIWindowType.Normal;
		windowData.m_UIWindowColliderMode = UIWindowColliderMode.None;
	}

   


    
    /// <summary>
    /// Selection is exclusive: every item is cleared before the clicked one is marked. The
    /// animation asset is picked by offset, so id 10010003 uses mHeroAnimations[2], and Reset
    /// restarts it looping "attack".
    /// </summary>
    public void BtnClick(GameObject go, int msg)
    {

        mUpgradeItems.ApplyAllItem(refgo =>
        {
            refgo.GetComponent<UpgradeItem>().Selected(false);
        });
        
        go.GetComponent<UpgradeItem>().Selected(true);

		mSelectHero = msg;

        NotifyManager.RaiseEvent(EventTypes.MilitaryUpgrade, mSelectHero);

        // Returns the saved level; that level's row supplies the material whose attack icon is
        // shown.
        int level = UpdateMilitaryInfo();

		TemplateMilitary temp = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(mSelectHero, level);
		int stuff_id = temp.StuffID;
		mMilitaryIcon.spriteName = StuffExchange.Instance().Get(stuff_id - 50001,"attackIcon");

        mUpgradeObj.SetActive(true);
        mHeroAnimation.skeletonDataAsset = UIManager.GetInstance().mHeroAnimations[msg - 10010001];

        mHeroAnimation.state = "attack";
        mHeroAnimation.loop = true;
        mHeroAnimation.Reset();
    }

    /// <summary>
    /// 升级英雄
    /// </summary>
    public void UpgradeMilitary()
    {
        // Max level is the number of rows stored for this unit; the saved level defaults to 1 and
        // is stored under the id followed by "level", such as "10010001level".
        int maxlevel =CsvDoubleKeyManager.Instance.GetDataByType<TemplateMilitary>(mSelectHero).Count ;//获取最大等级
        int level = PlayerPrefs.GetInt(mSelectHero.ToString()+"level", 1);
        if (level >= maxlevel)
        {
            UIManager.GetInstance().ShowMessageBox("已经达到最高等级", "取消", refgo =>
            {
                UIManager.GetInstance().CloseMessageBox(null);
            });
		return;
        }

        // Costs come from the next level's row, not the current one.
        TemplateMilitary temp = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(mSelectHero, level + 1);
        int id = temp.StuffID;//材料ID
        int stuffHave = PlayerPrefs.GetInt(id.ToString(), 0);//现有材料数量
        int needStuff = temp.StuffUpgrade;//升级所需的材料数
        float needDiamond = 0;

        int C_gold = PlayerPrefs.GetInt("50001", 0);//现有金币数量
        int Goldunit = temp.GoldUnit;//升级材料的单价

        // count and countIcon grow together, material first, so the exchange window gets matching
        // arrays of one or two entries.
        List<int> count = new List<int>();
        List<string> countIcon = new List<string>();
        float together = 0;

        // together adds up the shortfall ratios of material and gold.
        if (stuffHave < needStuff)
        {
            int tmp = needStuff - stuffHave;
            together = (float)tmp / needStuff;
            count.Add(tmp);
            countIcon.Add(ConstantFun.GetItemIcon(id));
        }

        if (C_gold < Goldunit)
        {
            int tmp = Goldunit - C_gold;
            together += (float)tmp / Goldunit;
            count.Add(tmp);
            countIcon.Add(ConstantFun.GetItemIcon(50001));
        }
        // Example: needing 10 material with 4 held gives 6/10 = 0.6, and needing 100 gold with 50
        // held adds 0.5, so together is 1.1. With GetDiamondNeed 20 the price is 22; adding 0.5
        // gives 22.5, which truncates to 22. The +0.5 rounds to the nearest whole diamond, and any
        // price below 1 is raised to 1.
        if (together > 0)
        {
            needDiamond = temp.GetDiamondNeed * together;
            needDiamond = needDiamond + 0.5f;
            if(needDiamond<1)
            {
                needDiamond = 1;
            }
            // The callback runs when the exchange window's confirm button is clicked; it uses
            // needDiamond, stuffHave, C_gold and the costs as captured here.
            UIManager.GetInstance().ShowDiamondExchange((int)needDiamond, count.ToArray(), countIcon.ToArray(),
                (obj) =>
                {
                    int id1 = 50000;
                    // Key 50000 holds the diamond count, read as 0 when it is unset.
                    int currentDiamond = PlayerPrefs.GetInt(id1.ToString());
                    UIManager.GetInstance().HideWindow(WindowID.WindowID_DiamondExchange);
                    // The exchange window is hidden in both cases; without enough diamonds the
                    // shop opens with 50000 as its context and nothing is spent.
                    if ((int)needDiamond > currentDiamond)
                    {
                        ShowWindowData d = new ShowWindowData();
                        d.contextObj = id1;
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Shop, d);
                    }
                    else
                    {

                        currentDiamond -= (int)needDiamond;
                        PlayerPrefs.SetInt(id1.ToString(), currentDiamond);
						UITopbar topbar = (UITopbar) UIManager.GetInstance().GetGameWindow(WindowID.WindowID_TopBar);
						if(topbar)
						{
							topbar.SetDiamondCount(currentDiamond);
						}
                        // Held material and gold may be below the cost here, so both are clamped
                        // to 0 rather than going negative; the diamonds cover the difference.
                        int leftStuff = stuffHave - needStuff;//扣除所需材料数量
                        PlayerPrefs.SetInt(id.ToString(), leftStuff < 0 ? 0 : leftStuff);
                        int leftGold = C_gold - Goldunit;
                        PlayerPrefs.SetInt("50001", leftGold < 0 ? 0 : leftGold);
                        NotifyManager.RaiseEvent(EventTypes.GoldUpdate);

                        UpgradeSucceed();

                        // DiamondChange carries the diamonds spent, a false flag, the material id
                        // and the remaining gold.
                        NotifyManager.RaiseEvent(EventTypes.DiamondChange, (int)needDiamond,false,id,leftGold < 0 ? 0 : leftGold);
                    }
                }
               );
        }
        else
        {
            // Here stuffHave is at least needStuff and C_gold at least Goldunit, so the clamps at
            // zero never trigger.
            stuffHave -= needStuff;//扣除所需材料数量
            PlayerPrefs.SetInt(id.ToString(), stuffHave < 0 ? 0 : stuffHave);
            C_gold -= Goldunit;
            PlayerPrefs.SetInt("50001", C_gold < 0 ? 0 : C_gold);
            NotifyManager.RaiseEvent(EventTypes.GoldUpdate);
            UpgradeSucceed();
        }

    }

    /// <summary>
    /// The hero and each direct child of the effect move to the Military layer. A context must be a
    /// boxed int unit id, selected through BtnClick(int); with no context the first list item is
    /// selected, which also shows the animation.
    /// </summary>
    public override void ShowWindow(object context = null)
    {
        base.ShowWindow(context);
        mHeroAnimation.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString ());
		foreach (Transform trans in  mMilitaryEffect.transform)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString ());
		}
        mMilitaryEffect.SetActive(false);
        if(context!=null)
        {
            int id = (int)context;
            BtnClick(id);
        }
        else
        {
            BtnClick(mUpgradeItems[0],mUpgradeItems[0].GetComponent<UpgradeItem>().GetId());
        }
        UpdateAllStuffCount();
    }

    /// <summary>
    /// Runs every frame: if any child of the pop-up root is active, the hero animation moves to the
    /// UI layer; otherwise it goes back to the Military layer. The layer is only written when it
    /// differs from the target.
    /// </summary>
    public void Update()
    {
		Transform root = UIManager.GetInstance().GetTargetRoot(UIWindowType.PopUp);

		bool noPopupShown =true;
		for (int i = 0 ,imax = root.childCount; i<imax ; i++)
		{
			Transform next = root.GetChild ( i );
			if(next.gameObject.activeSelf)
			{
				noPopupShown = false;
				break;
			}
		}

		if (noPopupShown && mHeroAnimation.gameObject.layer != LayerMask.NameToLayer(Layers.Military.ToString ()))
        {
			mHeroAnimation.gameObject.layer = LayerMask.NameToLayer(Layers.Military.ToString ());
        }
        else if (!noPopupShown && mHeroAnimation.gameObject.layer != LayerMask.NameToLayer(Layers.UI.ToString()))
        {
            mHeroAnimation.gameObject.layer =LayerMask.NameToLayer(Layers.UI.ToString());
        }
    }

    /// <summary>
    /// Shows the current level's stats and, below max level, the gains and costs from the next row;
    /// at max the gain and cost labels are cleared. Returns the saved level.
    /// </summary>
    private int UpdateMilitaryInfo()
    {
        int maxlevel = CsvDoubleKeyManager.Instance.GetDataByType<TemplateMilitary>(mSelectHero).Count;
        int level = PlayerPrefs.GetInt(mSelectHero.ToString() + "level", 1);
        TemplateMilitary temp = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(mSelectHero, level);
        int lock_id = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(mSelectHero, level < maxlevel ? level + 1 : level).UnlockLevel;
        // The upgrade button shows only below max level and once the normal level plus 1 reaches
        // the next row's UnlockLevel; for example, UnlockLevel 5 needs a normal level of at least
        // 4. At max, lock_id comes from the current row.
        mUpgradeBtn.SetActive(level < maxlevel && !(ToolSingleton<LevelManager>.GetInstance().GetNormalAcLevel() + 1 < lock_id));
        mLevel.text = "lv-" + level;
        mHeroName.text = temp.Name;
        mDescript.text = temp.Descript;
        mLife.SetCount(temp.Life);
        mAttack.SetCount(temp.Attack);
        mDefend.SetCount(temp.Defend);
        if (level < maxlevel)
        {
            TemplateMilitary temp2 = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(mSelectHero, level + 1);
            int lifeUpdate = temp2.Life - temp.Life;
            mLifeUpdate.text = "+" + lifeUpdate.ToString();
            int attackUpdate = temp2.Attack - temp.Attack;
            mAttackUpdate.text = "+" + attackUpdate.ToString();
            int defendUpdate = temp2.Defend - temp.Defend;
            mDefendUpdate.text = "+" + defendUpdate.ToString();
            int stuffID = temp2.StuffID;
            mStuffIcon.spriteName = StuffExchange.Instance().Get(stuffID - 50001, "icon");
            mStuffLabel.text = temp2.StuffUpgrade.ToString();
            mGoldLabel.text = temp2.GoldUnit.ToString();
        }
        else
        {
            mLifeUpdate.text = string.Empty;
            mAttackUpdate.text = string.Empty;
            mDefendUpdate.text = string.Empty;
            mStuffLabel.text = string.Empty;
            mGoldLabel.text = string.Empty;
        }
		return level;
    }

    /// <summary>
    /// Keys 50002 to 50004 feed the three top counters, then all eight items recheck their ready
    /// marks.
    /// </summary>
    public void UpdateAllStuffCount()
    {
		mStuffCount1.SetCount(PlayerPrefs.GetInt("50002", 0));
        mStuffCount2.SetCount(PlayerPrefs.GetInt("50003", 0));
        mStuffCount3.SetCount(PlayerPrefs.GetInt("50004", 0));
        for (int i = 10010001; i <= 10010008; i++)
        {                                                 
			UpgradeItem item = mUpgradeItems[i - 10010001].GetComponent<UpgradeItem> ();
			item.UpdateIcon();
        }
    }




  

    /// <summary>
    /// The saved level is incremented and written back before the panel refresh, so the panel shows
    /// the new level. Turning the effect off before turning it on re-enables it even when it was
    /// already active.
    /// </summary>
    private void UpgradeSucceed()
    {
        ToolSingleton<ManagerSound>.GetInstance().PlaySound(UISound.UI_Military_Upgrade);//升级成功音效

        int level = PlayerPrefs.GetInt(mSelectHero.ToString()+"level",1);
        mHeroAnimation.state = "win";
        level += 1;
        PlayerPrefs.SetInt(mSelectHero.ToString()+"level", level );


        UpdateMilitaryInfo();
        mMilitaryEffect.SetActive(false);
        mMilitaryEffect.SetActive(true);
        mUpgradeItems.ApplyAllItem(refgo =>
        {
            refgo.GetComponent<UpgradeItem>().UpdateIcon();
        });
        NotifyManager.RaiseEvent(EventTypes.MilitaryUpgradeSucceed, mSelectHero);
    }

    /// <summary>
    /// Used both as the registered return logic and by the close button; it always returns true.
    /// </summary>
    private bool RetrunPreLogic()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Guidance10);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Level);
        return true;
    }

    /// <summary>
    /// Linear search by id; an id with no matching item changes nothing.
    /// </summary>
    public void BtnClick(int Id)
    {
        foreach (GameObject go in mUpgradeItems)
        {
            if (go.GetComponent<UpgradeItem>().GetId() == Id)
            {
                BtnClick(go, Id);
                break;
            }
        }
    }
}

/// <summary>
/// List item for one unit; Init keeps the material id that UpdateIcon uses for the icon and passes
/// 0 as the base's last argument.
/// </summary>
public class UpgradeItem : AttackSelect
{
	public UISprite militaryIcon;
	public GameObject mObjEnergy;
	private int stuff_id ;

	public void Init(int id,int def, string icon , bool iscost, int unlockLevel, int stuffID)
	{
		base.Init(id, def, icon, iscost, unlockLevel,0);

		stuff_id = stuffID;
	}
	/// <summary>
	/// 更新图标等
	/// </summary>
	public void UpdateIcon()
	{
		militaryIcon.spriteName = StuffExchange.Instance().Get(stuff_id - 50001,"attackIcon");
		
		int maxlevel =CsvDoubleKeyManager.Instance.GetDataByType<TemplateMilitary>(GetId()).Count ;//获取最大等级
		int level = PlayerPrefs.GetInt(GetId()+"level", 1);
		// Looks at the next level's row, capped at max; at max the ready mark stays hidden.
		level+=1;
		if(level>maxlevel)
		{
			level = maxlevel;
		}
		
		TemplateMilitary temp = CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(GetId(), level);
		int stuffID = temp.StuffID;//材料ID
		int needStuff = temp.StuffUpgrade;//升级所需的材料数
		int Goldunit = temp.GoldUnit;//升级材料的单价
		mObjEnergy.SetActive(false) ;
		int lock_id = temp.UnlockLevel ;
		// objlock shows while the normal level plus 1 is below the next row's UnlockLevel.
		objlock.SetActive(ToolSingleton<LevelManager>.GetInstance().GetNormalAcLevel() + 1 < lock_id) ;
		// The ready mark needs a level below max, the unlock met, gold under key 50001 of at least
		// GoldUnit, and held material of at least StuffUpgrade.
		if (PlayerPrefs.GetInt(GetId()+"level", 1)<maxlevel && ToolSingleton<LevelManager>.GetInstance().GetNormalAcLevel() + 1 >= lock_id)
		{
			int stuff2 = PlayerPrefs.GetInt("50001", 0);
			int current = PlayerPrefs.GetInt(stuffID.ToString(), 0);
			if (stuff2 >= Goldunit && !(current < needStuff) )
			{
				mObjEnergy.SetActive(true);
			}
		}
	}
}
