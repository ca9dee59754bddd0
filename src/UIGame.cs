using UnityEngine;

/// <summary>
/// The in-game window; its shop pop shows the counts of the items usable in a game.
/// </summary>
public class UIGame : UIBaseWindow
{
	public ShopPop ShopPop;

	public override void InitWindowOnAwake()
	{
		this.windowID = WindowID.WindowID_Game;
		base.InitWindowOnAwake();
		ShopPop = GetComponentInChildren<ShopPop>();
	}
}

public class ShopPop : MonoBehaviour
{
	/// <summary>
	/// The label named after the item id shows its count.
	/// </summary>
	public void SetItemCount(int itemId, int count)
	{
		GameUtility.FindDeepChild<UILabel>(gameObject, itemId.ToString()).text = count.ToString();
	}
}
