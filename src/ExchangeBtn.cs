/*
 * Exchange button that turns a stored material count into gold. Init shows the icon and the
 * required amount. OnClick checks the PlayerPrefs count under the item's id, deducts the amount,
 * adds the price to the gold key "50001" and raises GoldUpdate.
 */
using UnityEngine;
using Core.MVC;

public class ExchangeBtn : MonoBehaviour 
{
	public UISprite _icon;
	public UILabel _itemCount;

	private int _itemPrice;
	private string _itemName;

	/// <summary>
	/// 初始化兑换按钮
	/// </summary>
	/// <param name="icon">图标</param>
	/// <param name="itemcount">该图标所要购置的数量</param>
	public void Init(string itemcount,int itemprice,string icon) 
	{
		_itemPrice = itemprice;
		// The id is offset by 50001 to get a row index, so "50002" reads row 1; an id that is not
		// a number makes int.Parse throw.
		_icon.spriteName = StuffExchange.Instance().Get(int.Parse(icon) - 50001, "icon");
		_itemCount.text = itemcount;
		_itemName = icon;
	}

	/// <summary>
	/// 兑换事件绑定
	/// </summary>
	public void OnClick()
	{
        int count = PlayerPrefs.GetInt(_itemName, 0);
		if (int.Parse(_itemCount.text) > count)
		{
			UIManager.GetInstance().ShowMessageBox(string.Format("可兑换金币:{0},需要消耗材料:{1}",_itemPrice,int.Parse(_itemCount.text)) + "\n[ff0000]材料不足", "取消", (go) =>
            { 
                UIManager.GetInstance().CloseMessageBox(null);
            });
			return;
		}

		count -= int.Parse(_itemCount.text);
        PlayerPrefs.SetInt(_itemName, count);
        int gold = PlayerPrefs.GetInt("50001", 0);
        gold += _itemPrice;
        PlayerPrefs.SetInt("50001", gold);

        NotifyManager.RaiseEvent(EventTypes.GoldUpdate);
	}

	public void UpdateBtnState()
	{
	}
}
