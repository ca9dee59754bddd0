/*
 * Builds the shop window from shop config: one tab per row, four regular item slots, and a gift
 * grid that is filled for tab 50005. Selecting a tab (BtnClick) copies its count;price pairs into
 * the slots. Clicking a slot (ItemClick) either spends the balance kept in PlayerPrefs key 50000
 * or starts a device payment whose result arrives later in OnCallBack. The fields money, amount
 * and currentType carry state from the click to that callback, and tab counts are re-read from
 * PlayerPrefs after each purchase.
 */
using System;
using System.Collections.Generic;
using Core.MVC;
using UnityEngine;
/// <summary>
/// One purchasable slot. Its price and count live only as label text, so GetMoney and GetItemCount
/// parse the labels and throw if Init was given non-integer strings.
/// </summary>
public class ShopItem : MonoBehaviour {
    public UILabel lblCount;
    public UISprite texIcon;
    public UISprite moneyIcon;
    public UILabel moneyText;
    public GameObject selectForm;
    public UILabel privilege;
    private MoneyType moneyType;
    private int shopItemId;
	public virtual void Init(string texture, MoneyType type, string money, string count, int itemId,string  prRank ) {
		if (type == MoneyType.MT_Rmb) {
		    moneyIcon.spriteName = "icon_26";
		}
		else {
            moneyIcon.spriteName = "icon_13";
		}
		moneyText.text = money;
		lblCount.text = count;
		texIcon.spriteName = texture;
		// Slots for id 50005 hide the count label, but its text is still set and is later parsed
		// by GetItemCount.
		lblCount.gameObject.SetActive(itemId != 50005);
		moneyType = type;
		shopItemId = itemId;
        selectForm.SetActive(false);
        privilege.text = prRank;
		// A privilege rank of exactly "1" hides the privilege label; any other value shows it.
		privilege.gameObject.SetActive(!prRank.Equals("1"));
	}
	
	public MoneyType GetMoneyType() {
		return moneyType;
	}
	
	public int GetMoney() {
		return int.Parse(moneyText.text);
	}
	
	public int GetItemId() {
		return shopItemId;
	}
	
	public int GetItemCount() {
		return int.Parse(lblCount.text);
	}
	
	public void Selected(bool bSelected) {
		selectForm.SetActive(bSelected);
	}
}
public class ShopItem2 : ShopItem {
    public UIGrid giftGrid;
}
/// <summary>
/// One tab built from a TemplateShop row. It keeps the row's id, item string, currency, strategy
/// text and privilege ranks for UIShop to read when the tab is selected.
/// </summary>
public class ShopTab : MonoBehaviour {
	public UILabel lblCount;
    public UISprite texIcon;
	public GameObject selectedFrame;
    private int id;
	private string itemData;
	private MoneyType moneyType;
	private string strategy;
    private string privilegeRank;
	public void  Init ( TemplateShop data ,   bool isSelecte) {
        
        id = int.Parse(data.Id);
        // The label shows the number stored in PlayerPrefs under the row id. Purchases in UIShop
        // increase that number, and UpdateCount re-reads the same key.
        lblCount.text = PlayerPrefs.GetInt(data.Id).ToString();
        
        selectedFrame.SetActive(isSelecte);
        texIcon.spriteName = data.texture;

        // UIShop reads items as count;price pairs, so "10;6" gives a slot with count 10 priced at
        // 6.
        itemData = data.items;
	    moneyType = (MoneyType)(data.moneyType);
        lblCount.gameObject.SetActive(id != 50005);
        strategy = data.strategy;
        privilegeRank = data.privilegeRank;
	}

    public void UpdateCount()
    {
        lblCount.text = PlayerPrefs.GetInt(id.ToString()).ToString();
    }
	
	public void Selected(bool bSelected ) {
		selectedFrame.SetActive(bSelected);
	}
	
	public int ID {
		get { return id; }
	}
	
	public string ItemData {
		get { return itemData; }
	}
	
	public string Texture {
		get { return texIcon.spriteName; }
	}
	
	public MoneyType GetMoneyType() {
		return moneyType;
	}
	
	public string Strategy {
		get { return strategy; }
	}
	
	public string PrivilegeRank {
		get { return privilegeRank; }
	}
}
public class UIShop : UIBaseWindow, IWindowAnimation
{
	public GameObject tabPrefab;
	public GameObject itemPrefab;
	private TweenPosition tween;
	private GameObject closeButton;
	private UIGrid tabGrid;
    private UIGrid itemGrid;
    private UIScrollView scrollView;
    private List<GameObject> tabList;
    private List<GameObject> giftItemList;
    private List<GameObject> itemList;
    private UILabel explainLabel;
    /// <summary>
    /// Id of the last selected tab; ItemClick and OnCallBack branch on it.
    /// </summary>
    private int currentType;
    /// <summary>
    /// money and amount hold the price and count of the pending device payment until OnCallBack
    /// reads them.
    /// </summary>
    private int money;
    private int amount;
    private GameObject closeButton2;
    private UIGrid giftGrid;//礼包格子组
    #region 成员方法
    public override void InitWindowOnAwake()  {
		windowID =  WindowID.WindowID_Shop;
		base.InitWindowOnAwake();
		InitWindowData();
		closeButton = GameUtility.FindDeepChild(gameObject, "topLeft/Close").gameObject;
        tabGrid = GameUtility.FindDeepChild<UIGrid>(gameObject, "Center/Scroll View/Grid");
        scrollView = GameUtility.FindDeepChild<UIScrollView>(gameObject, "Center/Scroll View");
        itemGrid = GameUtility.FindDeepChild<UIGrid>(gameObject, "Center/ItemGrid");
	    explainLabel = GameUtility.FindDeepChild<UILabel>(gameObject, "Center/explain");
        closeButton2 = GameUtility.FindDeepChild(gameObject, "Center/Close2").gameObject;
        giftGrid = GameUtility.FindDeepChild<UIGrid>(gameObject, "Center/GiftGrid");
        UIEventListener.Get(closeButton).onClick = (GameObject go) => {
	        UIManager.GetInstance().HideWindow(windowID);
		};
        UIEventListener.Get(closeButton2).onClick = (GameObject go) => {
            UIManager.GetInstance().HideWindow(windowID);
        };    

		tabList = new List<GameObject>();
        itemList = new List<GameObject>();
        giftItemList = new List<GameObject>();
        var tabArray = CsvManager.CfgShop.GetCsv<TemplateShop>();
	    // count numbers every slot for ItemClick, which sends it as the payment code. Gift slots
	    // are numbered first starting at 1, and the four regular slots continue from there. With
	    // two gift pairs, the gifts get 1 and 2 and the regular slots get 3 to 6, sent as "003" to
	    // "006".
	    int count = 1;
        foreach (var k in tabArray)
        {
	       var go = NGUITools.AddChild(tabGrid.gameObject, tabPrefab);
            go.SetActive(true);

            UIDragScrollView dragScrollView = go.GetComponent<UIDragScrollView>();
            dragScrollView.scrollView = scrollView;

            var shopTab = go.GetComponent<ShopTab>();
			shopTab.Init(k.Value, false);
		
			
			UIBtnListener btnClick = UIBtnListener.Get(go);
			btnClick.SetClickListener(BtnClick, int.Parse(k.Value.Id));
			
            tabList.Add(go);

            if (int.Parse(k.Value.Id) == 50005)
            {
                string[] prArr = k.Value.items.Split(';');
                // There is one gift slot per pair. The first value of each pair is also the
                // FirstRechargeConfig key whose rows become the slot's icons, and OnCallBack later
                // uses the same value to grant them.
                for (int i = 0, j = prArr.Length/2; i < j; i++)
                {
                    var giftGo = NGUITools.AddChild(giftGrid.gameObject, Resources.Load<GameObject>("UserInterface/Prefab/ShopItem2"));
                    giftGo.SetActive(true);
                    UIBtnListener bl = UIBtnListener.Get(giftGo);
                    bl.SetClickListener(ItemClick, count++);
                    giftItemList.Add(giftGo);
                    ShopItem2 item = giftGo.GetComponent<ShopItem2>();
                    Dictionary<int, FirstRechargeConfig> dic = CsvDoubleKeyManager.Instance.GetDataByType<FirstRechargeConfig>(int.Parse(prArr[i*2]));
                    foreach (var v in dic)
                    {
                        var icon = NGUITools.AddChild(item.giftGrid.gameObject, Resources.Load<GameObject>("UserInterface/Prefab/giftitem"));
                        icon.GetComponent<GiftItem>().Init(v.Value.texture, " *" + v.Value.number);
                    }
                }
            }
        }
        tabGrid.Reposition();

        // Only four regular slots exist, so BtnClick shows at most four pairs of any tab.
        for (int i = 0; i < 4; i++)
        {
            var go = NGUITools.AddChild(itemGrid.gameObject, itemPrefab);
            go.SetActive(true);
            UIBtnListener bl = UIBtnListener.Get(go);
            bl.SetClickListener(ItemClick, count++);
            itemList.Add(go);
        }
        itemGrid.Reposition();
        giftGrid.Reposition();
		currentType = 50000;
	}
	
	
	public override void InitWindowData()  {
		base.InitWindowData();

		windowData.m_UIWindowType = UIWindowType.PopUp;
		windowData.m_UIWindowShowMode = UIWindowShowMode.DoNothing;
		windowData.m_UIWindowColliderMode = UIWindowColliderMode.WithBg;
	}
	
	
	/// <summary>
	/// Pair i fills slot i with price items[2i+1] and count items[2i], and prRank[i] must exist for
	/// every filled slot. For example, "10;6;50;25" fills two slots: count 10 for 6 and count 50
	/// for 25.
	/// </summary>
	private void BtnClick(GameObject go, int type )
    {
        tabList.ApplyAllItem(p =>
	    {
             p.GetComponent<ShopTab>().Selected(false);
	    });
        ShopTab shopTab = go.GetComponent<ShopTab>();
		shopTab.Selected(true);
		currentType = shopTab.ID;
		string[] itemData = shopTab.ItemData.Split(';');
        string[] prRank = shopTab.PrivilegeRank.Split(';');
		int j = 0;
        if (shopTab.ID == 50005)
        {
            itemGrid.gameObject.SetActive(false);
            giftGrid.gameObject.SetActive(true);
            // Tab 50005 switches to the gift grid and fills at most two gift slots.
            for (int i = 0; i < itemData.Length && j < 2; i += 2, ++j)
            {
                giftItemList[j].SetActive(true);
                ShopItem2 item = giftItemList[j].GetComponent<ShopItem2>();
                item.Init(shopTab.Texture, shopTab.GetMoneyType(), itemData[i + 1], itemData[i], 
                    shopTab.ID,prRank[j]);
            }
        }
        else
        {
            itemGrid.gameObject.SetActive(true);
            giftGrid.gameObject.SetActive(false);
            for (int i = 0; i < itemData.Length && j < 4; i += 2, ++j)
            {
                itemList[j].SetActive(true);
                ShopItem item = itemList[j].GetComponent<ShopItem>();
                item.Init(shopTab.Texture, shopTab.GetMoneyType(), itemData[i + 1], itemData[i], shopTab.ID, prRank[j]);
            }
            // Regular slots past the last pair are hidden, so a shorter tab leaves no entries from
            // the previously selected tab.
            for (int i = j; i < 4; ++i)
            {
                itemList[i].SetActive(false);
            }
        }
       explainLabel.text = shopTab.Strategy;
	}
	
	
	/// <summary>
	/// id is the slot number assigned in InitWindowOnAwake and is used only as the payment code.
	/// Diamond-priced slots are paid from the stored balance after confirmation; any other currency
	/// goes through CallDeviceAPI.
	/// </summary>
	void ItemClick(GameObject gameObject, int id) {
        itemList.ApplyAllItem(ge =>
            {
                ge.GetComponent<ShopItem>().Selected(false);
            });
        giftItemList.ApplyAllItem(ge =>
            {
                ge.GetComponent<ShopItem>().Selected(false);
            });
		ShopItem shopItem = gameObject.GetComponent<ShopItem>();
		shopItem.selectForm.SetActive(true);
		
		if (shopItem.GetMoneyType() == MoneyType.MT_Diamond) {
			int itemId = 50000;
            int diamondCount = PlayerPrefs.GetInt(itemId.ToString());
			// The balance is checked before the prompt. If it is too low, the player is offered a
			// switch to tab 50000 through BuyItem.
			if (diamondCount >= shopItem.GetMoney()) {
                string msg = null;
				if (currentType == 40000) {
				    msg = "是否花费" + shopItem.GetMoney() + "颗钻石购买" + shopItem.GetItemCount() + "个炸弹";
				}
				else if(currentType == 40001) {
				    msg = "是否花费" + shopItem.GetMoney() + "颗钻石购买" + shopItem.GetItemCount() + "个冰弹";
				}
				UIManager.GetInstance().ShowMessageBox(msg, "购买", (GameObject btn) =>
				     {
				         // Bought units are stored under the slot's item id, which is the tab id,
				         // so the UpdateCount calls below show the new total on that tab.
				         int tmpCount = PlayerPrefs.GetInt(shopItem.GetItemId().ToString());
						 tmpCount += shopItem.GetItemCount();
						 PlayerPrefs.SetInt(shopItem.GetItemId().ToString(), tmpCount);

				         UIGame uiGame = (UIGame)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Game);
				         if (uiGame != null)
				         {
                             uiGame.ShopPop.SetItemCount(shopItem.GetItemId(),tmpCount);
				         }
						 
						 diamondCount = diamondCount - shopItem.GetMoney();
						 PlayerPrefs.SetInt(itemId.ToString(), diamondCount);

                         tabList.ApplyAllItem(ge => {
							ge.GetComponent<ShopTab>().UpdateCount();
						});
						 
						UITopbar uiTopBar = (UITopbar)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_TopBar);
						if (uiTopBar){
							uiTopBar.SetDiamondCount(diamondCount);
						}
                         NotifyManager.RaiseEvent(EventTypes.DiamondChange, shopItem.GetMoney(),false,shopItem.GetItemId(),shopItem.GetItemCount());
						 UIManager.GetInstance().CloseMessageBox();
                    }, "取消", (GameObject btn) =>
                    {
                        UIManager.GetInstance().CloseMessageBox();
                    }, "购买" + (currentType == 40000 ? "炸弹" : "冰弹"));
            } else {
                UIManager.GetInstance().ShowMessageBox("没有足够的钻石，\n是否要去购买钻石。", "是", (GameObject btn) =>
                    {
                        UIManager.GetInstance().CloseMessageBox();
                        BuyItem(50000); 
                    }, "否", (GameObject btn) =>
                    {
                        UIManager.GetInstance().CloseMessageBox();
                    }, string.Empty);
			}
		}else {
		    // Price and count are copied to fields because the payment result arrives in
		    // OnCallBack after this method has returned.
		    amount = shopItem.GetItemCount();
		    money = shopItem.GetMoney();
		    string msg = null;
		    if (currentType == 50005)
		    {
		        msg = "是否花费人民币" + shopItem.GetMoney() + "元购买礼包";
		    }
		    else
		    {
		        msg = "是否花费人民币" + shopItem.GetMoney() + "元购买" + shopItem.GetItemCount() + "颗钻石";
		    }
            UIManager.GetInstance().ShowMessageBox(msg, "购买", (GameObject go1) =>
            {
                Msg.MsgDictionary.onCallBack = OnCallBack;
                // The slot number is zero-padded to three digits, so 7 becomes "007".
                CallDeviceAPI.GetInStance().PayMoney(id.ToString("D3"), shopItem.GetMoney().ToString(), amount);
                UIManager.GetInstance().CloseMessageBox();
            },
            "取消", (GameObject go1) =>
            {
                UIManager.GetInstance().CloseMessageBox();
            }, currentType == 50005 ? "礼包" : "钻石" + shopItem.GetItemCount() + "颗");
		}
	}
	/// <summary>
	/// Only the result "0" is acted on; any other result changes nothing. On "0" the purchase is
	/// granted by currentType, tabs are refreshed, DiamondChange is raised, and the first-recharge
	/// window is shown once.
	/// </summary>
	private void OnCallBack(string result)
	{
		if (result == "0")
		{
			Debug.Log("PayStat--_money:" + money + "---diamondAmount:" + amount);
            if (currentType == 50005)
            {
                // For the gift tab, amount holds the pair's first value, which is the
                // FirstRechargeConfig key. Each row's number is added to the PlayerPrefs key
                // privilegeItemId.
                var tmpPrDic = CsvDoubleKeyManager.Instance.GetDataByType<FirstRechargeConfig>(amount);
                foreach (var v in tmpPrDic)
                {
                    int itemCount = PlayerPrefs.GetInt(v.Value.privilegeItemId);
                    PlayerPrefs.SetInt(v.Value.privilegeItemId, itemCount + v.Value.number);
                    if (ConstantFun.IsMissile(int.Parse(v.Value.privilegeItemId)) && ToolSingleton<ManagerGameState>.Instance.ActiveState == GameState.GS_Game_Play)
                    {
                        UIGame tmpWindow = (UIGame)UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Game);
                        if (tmpWindow != null)
                        {
                            tmpWindow.ShopPop.SetItemCount(int.Parse(v.Value.privilegeItemId), PlayerPrefs.GetInt(v.Value.privilegeItemId));
                        }
                    }
                }
            }
            else
            {
                int diamondId = 50000;
                int diamondCount = PlayerPrefs.GetInt(diamondId.ToString());
                PlayerPrefs.SetInt(diamondId.ToString(), diamondCount + amount);
            }

            tabList.ApplyAllItem(go =>
	        {
	             go.GetComponent<ShopTab>().UpdateCount();
	        });
            NotifyManager.RaiseEvent(EventTypes.DiamondChange, money, true, 0, 0);

            // The FirstRecharge flag is set to 1 before the window opens, so the window is shown
            // once for as long as the flag stays stored.
            if (PlayerPrefs.GetInt("FirstRecharge", 0) == 0)
            {
                PlayerPrefs.SetInt("FirstRecharge", 1);
                UIManager.GetInstance().ShowWindow(WindowID.WindowID_FirstRecharge);
            }
            //开发平台数据统计
			CallDeviceAPI.GetInStance().PayStat(money, amount);
            amount = 0;
		}
	}

	/// <summary>
	/// Without data the shop opens on tab 50005; otherwise data must be a boxed int tab id. The tab
	/// is selected through BuyItem only after the enter tween finishes.
	/// </summary>
	public override void ShowWindow(object data = null) {
		base.ShowWindow(data);
        tabList.ApplyAllItem(go =>
	    {
             go.GetComponent<ShopTab>().UpdateCount();
	    });
        currentType = 50005;
		if (data != null) {
			currentType = (int)data;
		}

	    EnterAnimation(() =>
	    {
	        BuyItem(currentType);
	    });
	}
    
	public override void HideWindow(Action callback)
	{
		// bIsAniming stays true until the quit tween ends. The window is deactivated before the
		// caller's callback runs.
		bIsAniming = true;
		QuitAnimation(()=> {
			bIsAniming = false;
			NGUITools.SetActive(gameObject, false);
			if (callback != null)
			{
				callback();
			}
		});
	}
	
	/// <summary>
	/// The tween is found lazily among the children. EventDelegate.Set replaces the earlier
	/// onFinished callback, so only the latest enter or quit callback fires.
	/// </summary>
	public void EnterAnimation(EventDelegate.Callback callback)
	{
		if (tween == null)
		{
			tween = gameObject.GetComponentInChildren<TweenPosition>();
		}
		
		tween.PlayForward();
		EventDelegate.Set(tween.onFinished, callback);
	}
	
	public void QuitAnimation(EventDelegate.Callback callback)
	{
		if (tween == null)
		{
			tween = gameObject.GetComponentInChildren<TweenPosition>();
		}
		
		tween.PlayReverse();
		EventDelegate.Set(tween.onFinished, callback);
	}
	
	public void ResetAnimation()
	{
		if (tween != null)
		{
			tween.ResetToBeginning();
		}
	}
	
	/// <summary>
	/// Selects the first tab whose id equals type, as if it had been clicked; if no tab matches,
	/// nothing changes. BtnClick ignores the 0 passed here.
	/// </summary>
	public void BuyItem(int type) {
        for (int i = 0, to = tabList.Count; i < to; ++i) {
			ShopTab shopTab = tabList[i].GetComponent<ShopTab>();
			if (shopTab.ID == type) {
				BtnClick(tabList[i], 0);
				break;
			}
		}
	}
	#endregion
}
