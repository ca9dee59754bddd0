/*
 * Drives the game through Host and UIManager and, after each click or host command, checks
 * windows, labels, sprites, sounds, raised events and the PlayerPrefs file. Each test starts from
 * an empty save, an unpaid payment answer and a freshly built scene. The static state behind this
 * (the prefs file, the scene list and the payment answer) is shared by every test, which is why
 * parallel runs are turned off. Prefs() writes save data in a short form. Several tests leave a
 * screen with back and open it again after changing prefs, so the screen shows the new values.
 */
using System.Collections.Generic;
using System.Linq;
using Core.MVC;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game does, through the host's scene and UIManager as the game joins
// them, then the rules those rest on.
public class GameTests
{
	/// <summary>
	/// xUnit builds a new GameTests for each test, so this runs first every time: prefs are emptied
	/// on disk and in memory, payments are answered unpaid, and the scene is built again through
	/// Host.
	/// </summary>
	public GameTests()
	{
		PlayerPrefs.DeleteAll();
		DevicePaySdk.answerPaid = false;
		Host.Build();
	}

	/// <summary>
	/// Fails here on a path that is not on screen, with that path in view, before Host.Run is asked
	/// to click it.
	/// </summary>
	static void Click(string path)
	{
		Assert.NotNull(Host.Find(path));
		Host.Run("click " + path);
	}

	static bool Shown(string path)
	{
		return Host.Find(path) != null;
	}

	/// <summary>
	/// A window counts as shown only while it exists and its own object is active, because
	/// GetGameWindow can still return a hidden window.
	/// </summary>
	static bool Shown(WindowID id)
	{
		UIBaseWindow window = UIManager.GetInstance().GetGameWindow(id);
		return window != null && window.gameObject.activeSelf;
	}

	static string Text(string path)
	{
		return Host.Find(path).GetComponent<UILabel>().text;
	}

	static string Sprite(string path)
	{
		return Host.Find(path).GetComponent<UISprite>().spriteName;
	}

	/// <summary>
	/// Gives the name of the clip last set on the ManagerSound AudioSource; the stub's Play only
	/// logs, so this is how a test hears a sound.
	/// </summary>
	static string Sound()
	{
		return GameObject.Find("ManagerSound").GetComponent<AudioSource>().clip.name;
	}

	/// <summary>
	/// Starts recording at the call: each raise of the type appends its argument array, so a test
	/// can check how many were raised and with what.
	/// </summary>
	static List<object[]> Events(EventTypes type)
	{
		List<object[]> raised = new List<object[]>();
		NotifyManager.AddEventListener(type, args => raised.Add(args));
		return raised;
	}

	// "key=value,key=value"; a key "a..b" sets each level index from a to b.
	static void Prefs(string spec)
	{
		// Empty pieces are skipped, so "" or a trailing comma sets nothing, and a piece without
		// '=' throws; for example "0..2=1,VIP=1" sets keys "0", "1", "2" and VIP to 1.
		foreach (string pair in spec.Split(',').Where(p => p.Length > 0))
		{
			string key = pair.Split('=')[0];
			int value = int.Parse(pair.Split('=')[1]);
			if (key.Contains(".."))
			{
				// Both bounds are inclusive, so "0..9" writes ten keys, 0 through 9.
				for (int i = int.Parse(key.Split("..")[0]); i <= int.Parse(key.Split("..")[1]); i++)
				{
					PlayerPrefs.SetInt(i.ToString(), value);
				}
			}
			else
			{
				PlayerPrefs.SetInt(key, value);
			}
		}
	}

	static SkeletonAnimation Spine()
	{
		return Host.Find("SkeletonAnimation").GetComponent<SkeletonAnimation>();
	}

	[Fact]
	public void StartShowsTheMainMenuAndBackQuits()
	{
		Assert.True(Shown("Start"));
		Assert.True(Shown("bottomRight/kefu"));
		Assert.False(Shown("MoreGame") || Shown("About") || Shown("Edit"));
		Assert.False(Shown(WindowID.WindowID_TopBar));
		// Back on the main menu asks the application to quit, which the stub records in
		// isQuitting.
		Host.Run("back");
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void MainMenuStartShowsTheLevelSelectAndFillsStaminaOnlyBeforeTheFirstClear()
	{
		Click("Start");
		Assert.True(Shown(WindowID.WindowID_Level) && Shown(WindowID.WindowID_TopBar));
		Assert.False(Shown(WindowID.WindowID_MainMenu));
		Assert.Equal("UI_Click_Enter", Sound());
		// With no level cleared, stamina 55001 is filled to 30, the max read from StaminaConfig in
		// ConfigTablesReadTheShippedData; once level 0 has a star, the stored 5 is left alone.
		Assert.Equal(30, PlayerPrefs.GetInt("55001"));

		Host.Run("back");
		Prefs("0=1,55001=5");
		Click("Start");
		Assert.Equal(5, PlayerPrefs.GetInt("55001"));
	}

	[Fact]
	public void ServiceButtonOpensTheServiceWindow()
	{
		Click("bottomRight/kefu");
		Assert.True(Shown(WindowID.WindowID_Service));
	}

	[Fact]
	public void LevelSelectShowsTheProgressOfTheNormalMode()
	{
		// Stars 3 + 2 + 1 on normal levels 0..2 give the count 6, and three cleared levels put
		// LevelAni on Level3 and the scroll bar at 3/20; the hard key 2000 stays out of the normal
		// count.
		Prefs("0=3,1=2,2=1,2000=2,FirstRecharge=2,VIP=1");
		Click("Start");
		Assert.Equal("6", Text("AllStar/Count"));
		Assert.Equal("Level3", Host.Find("LevelAni").transform.parent.gameObject.name);
		Assert.Equal(3f / 20f, Host.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue);
		Assert.True(Shown("BestPass/Flag1") && Shown("BestPass/Flag2"));
		Assert.False(Shown("TopLeft/difficultIcon"));
		Assert.Equal("normal", Sprite("SelModeBtn/mode"));
		Assert.False(Shown("TopRight/shouchong") || Shown("TopRight/vip"));
	}

	[Fact]
	public void ActivityGuidanceAtLevel10AndTheButtonsOfANewPlayer()
	{
		// Recording starts before the click, so the event raised while the level select opens is
		// caught.
		List<object[]> guidance = Events(EventTypes.ShowGameResult);
		Prefs("0..9=1,FirstRecharge=1");
		Click("Start");
		// Ten cleared levels (keys 0..9) raise ShowGameResult once, with 2 as its first argument.
		Assert.Equal(2, guidance.Single()[0]);
		Assert.False(Shown("BestPass/Flag1"));
		Assert.True(Shown("BestPass/Flag2") && Shown("TopRight/shouchong") && Shown("TopRight/vip"));

		Host.Run("back");
		Prefs("ActivityGuidance=1");
		Click("Start");
		// With ActivityGuidance set, opening the screen again raises nothing more, and the list
		// still holds only the first event.
		Assert.Single(guidance);
	}

	[Fact]
	public void ModeButtonSwapsNormalAndHard()
	{
		// Normal stars 3 + 2 = 5 and one hard star at 2000, so the mode button switches the count
		// between 5 and 1.
		Prefs("0=3,1=2,2000=1");
		Click("Start");
		Click("BottomLeft/SelModeBtn");
		Assert.Equal("1", Text("AllStar/Count"));
		Assert.Equal("difficult", Sprite("SelModeBtn/mode"));
		Assert.True(Shown("TopLeft/difficultIcon"));
		Click("BottomLeft/SelModeBtn");
		Assert.Equal("5", Text("AllStar/Count"));
		Assert.Equal("normal", Sprite("SelModeBtn/mode"));
	}

	[Fact]
	public void HintFlags()
	{
		// A new save shows none of the three flags; the second opening, after back, reads the new
		// prefs.
		Click("Start");
		Assert.False(Shown("MilitaryBtn/flag") || Shown("Achievements/flag") || Shown("BtnStudy/flag"));

		Host.Run("back");
		// 0..6 clears seven levels, enough for upgrades (see
		// LevelManagerCountsClearedLevelsFromTheStarPrefs), and 50002=10 with 50001=100 is exactly
		// soldier level 2's material and gold; 11=3 alone raises the achievement flag, as a row of
		// AchievementFlagForEachConditionType shows.
		Prefs("0..6=1,50002=10,50001=100,11=3");
		Click("Start");
		Assert.True(Shown("MilitaryBtn/flag") && Shown("Achievements/flag") && Shown("BtnStudy/flag"));
	}

	[Theory]
	[InlineData("50002=10,50001=99", false)]
	[InlineData("50002=9,50001=100", false)]
	public void UpgradeFlagNeedsTheNextLevelsMaterialAndGold(string prefs, bool shown)
	{
		// Each row is one unit short of level 2's 10 material and 100 gold, which HintFlags shows
		// to be just enough, so the flag stays hidden.
		Prefs("0..6=1," + prefs);
		Click("Start");
		Assert.Equal(shown, Shown("MilitaryBtn/flag"));
	}

	/// <summary>
	/// Each true row meets one kind of condition on its own. The false rows are an already taken
	/// first achievement (Ach1=1), and values one below the true rows' 0=3, level 3 and
	/// 40000use=10.
	/// </summary>
	[Theory]
	[InlineData("0=3", true)]
	[InlineData("10010001level=3", true)]
	[InlineData("40000use=10", true)]
	[InlineData("0..14=2", true)]
	[InlineData("0=1,2000=15", true)]
	[InlineData("11=3", true)]
	[InlineData("2004=3", true)]
	[InlineData("0=3,Ach1=1", false)]
	[InlineData("0=2,10010001level=2,40000use=9", false)]
	public void AchievementFlagForEachConditionType(string prefs, bool shown)
	{
		Prefs(prefs);
		Click("Start");
		Assert.Equal(shown, Shown("Achievements/flag"));
	}

	/// <summary>
	/// Prop 60002 level 1 lists "50003;5;50004;5" in ConfigTablesReadTheShippedData, so 5 of each
	/// shows the flag and 4 of 50004 keeps it hidden.
	/// </summary>
	[Theory]
	[InlineData("50002=4,50003=5,50004=4", false)]
	[InlineData("50003=5,50004=5", true)]
	[InlineData("60001=3,50002=20", false)]
	public void StudyFlagWhenAPropsPrerequisitesAreMet(string prefs, bool shown)
	{
		Prefs(prefs);
		Click("Start");
		Assert.Equal(shown, Shown("BtnStudy/flag"));
	}

	[Fact]
	public void LevelSelectButtons()
	{
		Click("Start");
		// Back from the level select returns to the main menu and takes the top bar down with it.
		Host.Run("back");
		Assert.True(Shown(WindowID.WindowID_MainMenu));
		Assert.False(Shown(WindowID.WindowID_Level) || Shown(WindowID.WindowID_TopBar));

		Click("Start");
		// With no cleared levels, the military and activity buttons open a one-button message
		// naming the level that unlocks them (7th and 10th) instead of their windows.
		Click("BottomRight/MilitaryBtn");
		Assert.Contains("第7关", Text("MessageBox(Clone)/text"));
		Assert.False(Shown("MessageBox(Clone)/Btn2"));
		Click("MessageBox(Clone)/Btn1");
		Assert.False(Shown("MessageBox(Clone)"));
		Click("BottomRight/BtnActivity");
		Assert.Contains("第10关", Text("MessageBox(Clone)/text"));
		Assert.False(Shown(WindowID.WindowID_MilitaryUpgrade) || Shown(WindowID.WindowID_Activity));

		Dictionary<string, WindowID> buttons = new Dictionary<string, WindowID>
		{
			{ "BottomRight/Shop", WindowID.WindowID_Shop },
			{ "BottomLeft/Set", WindowID.WindowID_Set },
			{ "BottomRight/Achievements", WindowID.WindowID_UIAchievements },
			{ "BtnLottery", WindowID.WindowID_Lottery },
			{ "TopRight/shouchong", WindowID.WindowID_FirstRecharge },
			{ "TopRight/vip", WindowID.WindowID_VipPanel },
			{ "BottomRight/BtnStudy", WindowID.WindowID_Study },
		};
		// Each button is clicked in turn, and its path is passed as the assertion message, so a
		// failure names the button.
		foreach (KeyValuePair<string, WindowID> button in buttons)
		{
			Click(button.Key);
			Assert.True(Shown(button.Value), button.Key);
		}

		// The prefs change takes effect at the next click, without reopening the level select.
		Prefs("0..9=1");
		Click("BottomRight/BtnActivity");
		Assert.True(Shown(WindowID.WindowID_Activity));
		Click("BottomRight/MilitaryBtn");
		Assert.True(Shown(WindowID.WindowID_MilitaryUpgrade));
	}

	[Fact]
	public void SoldierUpgradeScreen()
	{
		// Sets seven cleared levels, enough material and gold for level 2, soldier 10010002 at
		// level 2 and 20 of material 50003 before the upgrade screen opens.
		Prefs("0..6=1,50002=10,50001=300,10010002level=2,50003=20");
		Click("Start");
		Click("BottomRight/MilitaryBtn");
		Assert.False(Shown(WindowID.WindowID_Level));
		// Only active list objects are counted, as the stub's GetComponentsInChildren skips
		// inactive ones; 8 matches the eight TemplateMilitary keys 10010001..10010008.
		AttackSelect[] items = Host.Find("MilitaryList").GetComponentsInChildren<AttackSelect>();
		Assert.Equal(8, items.Length);
		Assert.Equal(new[] { false, false, false, true, true, true, true, true }, items.Select(i => i.objlock.activeSelf));
		Assert.Equal(new[] { true, true, false }, items.Take(3).Select(i => ((UpgradeItem)i).mObjEnergy.activeSelf));
		// The first soldier is selected when the screen opens, and the expected labels are that
		// soldier's values.
		Assert.True(items[0].selectObj.activeSelf);
		Assert.Equal(new[] { "步兵", "lv-1", "步兵守卫城堡", "100", "10", "5", "+50", "+5", "+3", "10", "100", "10" },
			new[] { "Center/name", "Center/level", "Center/description", "Center/life", "Center/attack", "Center/defense", "right_life/num",
				"right_attack/num", "right_defense/num", "stuffIcon/stuffCount", "goldIcon/goldCount", "Top/Stuff1" }.Select(Text));
		Assert.Equal("icon_stuff1", Sprite("Center/stuffIcon"));
		Assert.Equal("attack_stuff1", Sprite("Center/icon"));
		Assert.Equal("hero_1", Spine().skeleton);
		Assert.Equal("attack", Spine().state);

		// Clicking the second list item moves the selection and swaps the name and skeleton.
		Click("MilitaryList/UpgradeItem(Clone)#2");
		Assert.Equal("弓箭手", Text("Center/name"));
		Assert.Equal("hero_2", Spine().skeleton);
		Assert.False(items[0].selectObj.activeSelf);
		Assert.True(items[1].selectObj.activeSelf);
		Click("MoveBtn");
		Assert.Equal("move", Spine().state);
		Click("Center/goto");
		Assert.True(Shown(WindowID.WindowID_Activity));

		// Close leaves the upgrade screen and brings the level select back, the same as back does
		// at the end of this test.
		Click("Center/close");
		Assert.True(Shown(WindowID.WindowID_Level));
		Assert.False(Shown(WindowID.WindowID_MilitaryUpgrade));
		Prefs("10010003level=2");
		// The host command opens the upgrade screen straight on the given soldier id.
		Host.Run("open MilitaryUpgrade 10010003");
		Assert.Equal("骑兵", Text("Center/name"));
		// Its level 3 needs level 10: the upgrade button follows the next level's unlock.
		Assert.False(Shown("upgradeBtn"));
		Host.Run("back");
		Assert.True(Shown(WindowID.WindowID_Level));
		Assert.False(Shown(WindowID.WindowID_MilitaryUpgrade));
	}

	[Fact]
	public void SoldierUpgradeWithEnoughMaterialAndGold()
	{
		List<object[]> gold = Events(EventTypes.GoldUpdate);
		List<object[]> succeed = Events(EventTypes.MilitaryUpgradeSucceed);
		// Level 2 takes 10 material and 100 gold, so 12 → 2 and 150 → 50.
		Prefs("0..6=1,50002=12,50001=150");
		Click("Start");
		Click("BottomRight/MilitaryBtn");
		Click("upgradeBtn");
		Assert.Equal(2, PlayerPrefs.GetInt("10010001level"));
		Assert.Equal(2, PlayerPrefs.GetInt("50002"));
		Assert.Equal(50, PlayerPrefs.GetInt("50001"));
		Assert.Equal("lv-2", Text("Center/level"));
		Assert.Equal("50", Text("Gold/count"));
		Assert.Equal("UI_Military_Upgrade", Sound());
		Assert.True(Shown("luoxuan01"));
		Assert.Equal("win", Spine().state);
		// GoldUpdate is raised once, and MilitaryUpgradeSucceed carries the soldier id as its
		// first argument.
		Assert.Single(gold);
		Assert.Equal(10010001, succeed.Single()[0]);

		// Level 3 is the top, since TemplateMilitary holds three rows per soldier (see
		// ConfigTablesReadTheShippedData), so another upgrade only shows a message.
		Prefs("10010001level=3");
		Click("upgradeBtn");
		Assert.Equal("已经达到最高等级", Text("MessageBox(Clone)/text"));

		// The screen before any soldier is selected.
		GameObject screen = Object.Instantiate(Resources.Load<GameObject>(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_MilitaryUpgrade));
		// Instantiate awakens the copy, but the test runs no frame, so Start never runs; OnClick
		// is sent straight to the button.
		screen.transform.Find("upgradeBtn").gameObject.SendMessage("OnClick");
		Assert.Equal("请先选择要升级的小兵", Text("MessageBox(Clone)/text"));
		// Destroying the copy takes it and its children out of the scene list, so later Finds
		// cannot hit it.
		Object.Destroy(screen);
	}

	[Fact]
	public void SoldierUpgradeShortOfMaterialAndGoldPaysWithDiamonds()
	{
		// With 4 material and 50 gold against level 2's 10 and 100, the shortfall is 6 and 50. The
		// 11 diamonds pay exactly for it, leaving 0 of each.
		Prefs("0..6=1,50002=4,50001=50,50000=11");
		Click("Start");
		Click("BottomRight/MilitaryBtn");
		Click("upgradeBtn");
		Assert.True(Shown(WindowID.WindowID_DiamondExchange));
		Click("Center/Btns/LeftBtn");
		Assert.False(Shown(WindowID.WindowID_DiamondExchange));
		Assert.Equal(0, PlayerPrefs.GetInt("50000"));
		Assert.Equal(0, PlayerPrefs.GetInt("50002"));
		Assert.Equal(0, PlayerPrefs.GetInt("50001"));
		Assert.Equal(2, PlayerPrefs.GetInt("10010001level"));
		Assert.Equal("0", Text("Diamond/count"));

		// Level 3 costs 20 material and 300 gold: 60 diamonds, more than there are.
		Click("upgradeBtn");
		Assert.Equal("60", Text("Center/Diamond/count"));
		// Without the 60 diamonds, LeftBtn changes nothing and opens the shop on its diamond
		// explanation.
		Click("Center/Btns/LeftBtn");
		Assert.Equal(0, PlayerPrefs.GetInt("50000"));
		Assert.Equal(2, PlayerPrefs.GetInt("10010001level"));
		Assert.True(Shown(WindowID.WindowID_Shop));
		Assert.Equal("钻石可购买炸弹和冰弹", Text("Center/explain"));

		Click("upgradeBtn");
		// Close dismisses the exchange without paying.
		Click("Center/Btns/Close");
		Assert.False(Shown(WindowID.WindowID_DiamondExchange));
	}

	/// <summary>
	/// The rows are short 5 material only, short 1 gold only, and short 6 material and 50 gold. A
	/// single shortfall goes in the Stuff3 slot with Stuff hidden, while two fill Stuff and Stuff2.
	/// </summary>
	[Theory]
	[InlineData("50002=5,50001=100", "5", "Stuff3", "5", "icon_stuff1")]
	[InlineData("50002=10,50001=99", "1", "Stuff3", "1", "icon_gold")]
	[InlineData("50002=4,50001=50", "11", "Stuff", "6", "icon_stuff1")]
	public void DiamondPriceAndShortfallList(string prefs, string price, string slot, string count, string icon)
	{
		Prefs("0..6=1," + prefs);
		Click("Start");
		Click("BottomRight/MilitaryBtn");
		Click("upgradeBtn");
		Assert.Equal(price, Text("Center/Diamond/count"));
		Assert.Equal(count, Text("Center/" + slot + "/count"));
		Assert.Equal(icon, Sprite("Center/" + slot + "/icon"));
		Assert.Equal(slot == "Stuff", Shown("Center/Stuff2/count"));
		Assert.Equal(slot == "Stuff3", !Shown("Center/Stuff/count"));
	}

	[Fact]
	public void DiamondExchangeShowsThreeItemsInTheirOwnSlots()
	{
		// Calls UIManager directly with price 7, three counts, three icons and no callback; the
		// items fill Stuff, Stuff2 and Stuff3 in order.
		UIManager.GetInstance().ShowDiamondExchange(7, new[] { 1, 2, 3 }, new[] { "a", "b", "c" }, null);
		Assert.Equal(new[] { "1", "2", "3" }, new[] { "Stuff", "Stuff2", "Stuff3" }.Select(s => Text("Center/" + s + "/count")));
		Assert.Equal("c", Sprite("Center/Stuff3/icon"));
	}

	[Fact]
	public void ShopTabsAndItems()
	{
		// The 7 stored for item 40000 is the count shown on the third shop tab.
		Prefs("40000=7");
		Click("Start");
		Click("BottomRight/Shop");
		Assert.True(Shown("Center/GiftGrid"));
		Assert.False(Shown("Center/ItemGrid"));
		Assert.Equal("超值礼包 内含炸弹和冰弹", Text("Center/explain"));
		Assert.Equal("7", Text("Grid/ShopTab(Clone)#3/count"));
		Assert.Equal("6", Text("GiftGrid/ShopItem2(Clone)/money"));
		Assert.Equal(new[] { "icon_bomb", "icon_ice" }, Host.Find("GiftGrid/ShopItem2(Clone)").GetComponentsInChildren<GiftItem>().Select(g => g.icon.spriteName));
		Assert.Equal(" *3", Text("ShopItem2(Clone)/gifts/giftitem(Clone)/count"));

		// The third tab lists two items priced in diamonds and the second tab four; 40000's money
		// type is diamonds, as the config test checks.
		Click("Grid/ShopTab(Clone)#3");
		Assert.Equal(2, Host.Find("Center/ItemGrid").GetComponentsInChildren<ShopItem>().Length);
		Assert.Equal("50", Text("ItemGrid/ShopItem(Clone)/money"));
		Assert.Equal("5", Text("ItemGrid/ShopItem(Clone)/count"));
		Assert.Equal("icon_13", Sprite("ItemGrid/ShopItem(Clone)/moneyIcon"));
		Click("Grid/ShopTab(Clone)#2");
		Assert.Equal(4, Host.Find("Center/ItemGrid").GetComponentsInChildren<ShopItem>().Length);
		Assert.Equal("icon_26", Sprite("ItemGrid/ShopItem(Clone)/moneyIcon"));
		Assert.Equal("2", Text("ItemGrid/ShopItem(Clone)/privilege"));
		Click("topLeft/Close");
		Assert.False(Shown(WindowID.WindowID_Shop));

		// Opening with an item id shows that item's explanation; back, like Close2, hides the shop
		// and returns to the level select.
		Host.Run("open Shop 40001");
		Assert.Equal("冰弹冻住一片敌人", Text("Center/explain"));
		Click("Center/Close2");
		Assert.False(Shown(WindowID.WindowID_Shop));
		Host.Run("open Shop");
		Host.Run("back");
		Assert.False(Shown(WindowID.WindowID_Shop));
		Assert.True(Shown(WindowID.WindowID_Level));
	}

	[Fact]
	public void ShopPaysWithDiamonds()
	{
		List<object[]> change = Events(EventTypes.DiamondChange);
		// 100 diamonds buy the first item, 5 of 40000 for 50. The 50 left cannot pay for the
		// second item, whose message leads to the diamond explanation and changes nothing.
		Prefs("50000=100");
		Click("Start");
		Host.Run("open Shop 40000");
		Click("ItemGrid/ShopItem(Clone)");
		Assert.Equal("是否花费50颗钻石购买5个炸弹", Text("MessageBox(Clone)/text"));
		Click("MessageBox(Clone)/Btn1");
		Assert.Equal(5, PlayerPrefs.GetInt("40000"));
		Assert.Equal(50, PlayerPrefs.GetInt("50000"));
		Assert.Equal("5", Text("Grid/ShopTab(Clone)#3/count"));
		Assert.Equal("50", Text("Diamond/count"));
		// The event carries 50, false, 40000 and 5, in which 50 matches the diamonds left and
		// 40000 and 5 the item and count bought.
		Assert.Equal(new object[] { 50, false, 40000, 5 }, change.Single());
		Assert.False(Shown("MessageBox(Clone)"));

		Click("ItemGrid/ShopItem(Clone)#2");
		Assert.Contains("没有足够的钻石", Text("MessageBox(Clone)/text"));
		Click("MessageBox(Clone)/Btn1");
		Assert.Equal("钻石可购买炸弹和冰弹", Text("Center/explain"));
		Assert.Equal(5, PlayerPrefs.GetInt("40000"));
		Assert.Equal(50, PlayerPrefs.GetInt("50000"));
	}

	[Fact]
	public void ShopPaysWithMoneyOnlyWhenThePaymentSucceeds()
	{
		List<object[]> change = Events(EventTypes.DiamondChange);
		Host.Run("open Shop 50000");
		Click("ItemGrid/ShopItem(Clone)");
		Assert.Equal("是否花费人民币6元购买60颗钻石", Text("MessageBox(Clone)/text"));
		// The stub answers "1" while answerPaid is false, so this purchase gives nothing and
		// raises no event.
		Click("MessageBox(Clone)/Btn1");
		Assert.Equal(0, PlayerPrefs.GetInt("50000"));
		Assert.False(Shown(WindowID.WindowID_FirstRecharge));
		Assert.Empty(change);

		// Once paid, the player gets 60 diamonds, the first-recharge window opens, and Stat is
		// called with 6 and 60.
		DevicePaySdk.answerPaid = true;
		Click("ItemGrid/ShopItem(Clone)");
		Click("MessageBox(Clone)/Btn1");
		Assert.Equal(60, PlayerPrefs.GetInt("50000"));
		Assert.Equal("60", Text("Grid/ShopTab(Clone)#2/count"));
		Assert.True(Shown(WindowID.WindowID_FirstRecharge));
		Assert.Equal("6;60", DevicePaySdk.lastStat);
		Assert.Single(change);

		// Hidden by hand, so the next check shows that the paid gift purchase does not open it
		// again.
		UIManager.GetInstance().HideWindow(WindowID.WindowID_FirstRecharge);
		Click("Grid/ShopTab(Clone)#1");
		Click("GiftGrid/ShopItem2(Clone)");
		Click("MessageBox(Clone)/Btn1");
		// The gift adds 3 of 40000 and 3 of 40001, the " *3" shown on its entries.
		Assert.Equal(3, PlayerPrefs.GetInt("40000"));
		Assert.Equal(3, PlayerPrefs.GetInt("40001"));
		Assert.False(Shown(WindowID.WindowID_FirstRecharge));
	}

	[Fact]
	public void StrategyPopupSlidesInWithItsSprites()
	{
		// Index 2 selects the 03 sprites. The test expects x at 0 and no animation running, so the
		// slide has ended by the time Run returns.
		Host.Run("open Strategy 2");
		Assert.Equal("strategy_03", Sprite("text"));
		Assert.Equal("strategy03", Sprite("view"));
		Assert.Equal(0f, Host.Find("WindowID_Strategy(Clone)").transform.localPosition.x);
		Assert.False(UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Strategy).bIsAniming);
		Click("WindowID_Strategy(Clone)/close");
		Assert.False(Shown(WindowID.WindowID_Strategy));
	}

	[Fact]
	public void LoadingWindowOpensWithNoNeedBack()
	{
		Host.Run("open Loading");
		Assert.True(Shown(WindowID.WindowID_Loading));
		Assert.Equal(UIWindowShowMode.NoNeedBack, UIManager.GetInstance().GetGameWindow(WindowID.WindowID_Loading).windowData.m_UIWindowShowMode);
	}

	[Fact]
	public void ExchangeButtonTradesMaterialForGold()
	{
		List<object[]> gold = Events(EventTypes.GoldUpdate);
		// Built by hand without Host, with the sprite and label on the button's own object; Init
		// with "5", 100 and "50003" trades 5 of 50003 for 100 gold.
		GameObject go = new GameObject("ExchangeBtn");
		ExchangeBtn button = go.AddComponent<ExchangeBtn>();
		button._icon = go.AddComponent<UISprite>();
		button._itemCount = go.AddComponent<UILabel>();
		button.Init("5", 100, "50003");
		Assert.Equal("icon_stuff2", button._icon.spriteName);
		Assert.Equal("5", button._itemCount.text);

		// 4 is one short, giving a message and no change; 6 then leaves 1 and adds 100 gold to the
		// empty 50001.
		Prefs("50003=4");
		go.SendMessage("OnClick");
		Assert.Contains("材料不足", Text("MessageBox(Clone)/text"));
		Assert.Equal(4, PlayerPrefs.GetInt("50003"));
		Assert.Empty(gold);

		Prefs("50003=6");
		go.SendMessage("OnClick");
		Assert.Equal(1, PlayerPrefs.GetInt("50003"));
		Assert.Equal(100, PlayerPrefs.GetInt("50001"));
		Assert.Single(gold);
	}

	[Fact]
	public void StudyItemFlagsALearnableNextLevel()
	{
		GameObject go = new GameObject("StudyItem");
		StudyItem item = go.AddComponent<StudyItem>();
		item.lblCount = go.AddComponent<UILabel>();
		item.texIcon = go.AddComponent<UISprite>();
		item.selectedFrame = new GameObject("selected");
		// The flag child must exist before UpdateFlag, which finds it by the name "flag".
		new GameObject("flag").transform.parent = go.transform;
		item.Init(60002, "护甲", "study_2", true);
		Assert.Equal("护甲", item.lblCount.text);
		Assert.Equal("study_2", item.texIcon.spriteName);
		Assert.True(item.selectedFrame.activeSelf);
		item.Selected(false);
		Assert.False(item.selectedFrame.activeSelf);

		GameObject flag = go.transform.Find("flag").gameObject;
		// Needs 5 of 50003 and 5 of 50004: 4 of 50004 keeps the flag off and 5 turns it on. Once
		// 60002 is at level 2, even 10 of each leaves it off.
		Prefs("50003=5,50004=4");
		item.UpdateFlag();
		Assert.False(flag.activeSelf);
		Prefs("50004=5");
		item.UpdateFlag();
		Assert.True(flag.activeSelf);
		Prefs("60002=2,50003=10,50004=10");
		item.UpdateFlag();
		Assert.False(flag.activeSelf);
	}

	[Fact]
	public void TypeItemKeepsItsIdAndSelection()
	{
		GameObject go = new GameObject("TypeItem");
		TypeItem item = go.AddComponent<TypeItem>();
		item.selectObj = new GameObject("select");
		item.Init(3);
		item.SetSelect(false);
		Assert.Equal(3, item.GetId());
		Assert.False(item.selectObj.activeSelf);
	}

	[Fact]
	public void LevelManagerCountsClearedLevelsFromTheStarPrefs()
	{
		Assert.Equal(0, LevelManager.Instance.GetNormalAcLevel());
		// Levels 0..2 count but 4 does not, because 3 is missing, and the hard key 2003 is
		// ignored, giving 3. Filling 3 and 5 makes 0..5, six levels, too few to upgrade; adding 6
		// makes seven, enough.
		Prefs("0..2=1,4=3,2003=3");
		Assert.Equal(3, LevelManager.Instance.GetNormalAcLevel());
		Assert.Equal(3, LevelManager.Instance.maxLevelID);
		Assert.Equal(3, LevelManager.Instance.GetMaxLevel());
		Prefs("3=1,5=1");
		Assert.False(ConstantFun.CanUpgradeMilitary());
		Prefs("6=1");
		Assert.True(ConstantFun.CanUpgradeMilitary());
	}

	[Fact]
	public void ConfigTablesReadTheShippedData()
	{
		Assert.Equal("icon_stuff3", StuffExchange.Instance().Get(3, "icon"));
		Assert.Equal(0.01f, StuffExchange.Instance().getFloat(0, "ratio"));
		Assert.Equal(30, StaminaConfig.Instance().getInt("max"));
		// Checks eight soldier ids in order, three levels for 10010008 and 300 gold for 10010002
		// at level 3.
		Assert.Equal(Enumerable.Range(10010001, 8), CsvDoubleKeyManager.Instance.GetCsv<TemplateMilitary>().Keys);
		Assert.Equal(3, CsvDoubleKeyManager.Instance.GetDataByType<TemplateMilitary>(10010008).Count);
		Assert.Equal(300, CsvDoubleKeyManager.Instance.GetData<TemplateMilitary>(10010002, 3).GoldUnit);
		Assert.Equal("50003;5;50004;5", CsvDoubleKeyManager.Instance.GetData<EffectProp>(60002, 1).bylearned);
		Assert.Equal(new[] { "50005", "50000", "40000", "40001" }, CsvManager.CfgShop.GetCsv<TemplateShop>().Values.Select(s => s.Id));
		Assert.Equal(MoneyType.MT_Diamond, (MoneyType)CsvManager.CfgShop.GetCsv<TemplateShop>()[40000].moneyType);
	}
}
