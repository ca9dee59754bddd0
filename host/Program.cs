// The host example: it plays Unity's part. It builds the scene (the UI root with UIManager) and the
// prefabs the game loads, with just the children and components the scripts look up, then reads the
// player's input from standard input, one command a line:
//   click PATH[#N]    the click on the first (or Nth) shown object whose path ends with PATH;
//                     PATH#N/CHILD for a child of it
//   back              the Escape key for one frame
//   open WINDOW [N]   UIManager.ShowWindow(WindowID_WINDOW) with N as the context
//   show              each shown window and its active objects
// After each command it runs a second of frames (30), longer than any tween. It stops when the game
// quits or the input ends. The player's state is PlayerPrefs.txt in the working directory.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
	const int FRAMES = 30;
	/// <summary>
	/// s_Root is the scene's UI root carrying UIManager; Find and Show search only below it.
	/// s_Prefabs holds the prefabs under an inactive object, so they never count as shown.
	/// </summary>
	static GameObject s_Root, s_Prefabs;

	static void Main()
	{
		Build();
		string line;
		// The quit flag is checked before reading, so a command that quits the game ends the loop
		// without waiting for more input.
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			Run(line);
		}
	}

	// The scene as Unity loads it; the first frames start UIManager, which shows the main menu.
	public static void Build()
	{
		// A second Build destroys the previous scene and prefabs before making new ones.
		if (s_Root)
		{
			UnityEngine.Object.Destroy(s_Root);
			UnityEngine.Object.Destroy(s_Prefabs);
		}
		s_Prefabs = new GameObject("Prefabs");
		// Deactivated before any prefab is made, so every prefab sits under an inactive parent
		// from the start.
		s_Prefabs.SetActive(false);
		BuildPrefabs();
		s_Root = new GameObject("UIRoot");
		UIManager manager = s_Root.AddComponent<UIManager>();
		// Eight skeleton assets named hero_1 to hero_8 fill the manager's hero animation list.
		manager.mHeroAnimations = Enumerable.Range(1, 8).Select(i => new SkeletonDataAsset { name = "hero_" + i }).ToArray();
		Frames();
	}

	public static void Run(string line)
	{
		// words splits on single spaces; click instead takes the trimmed line after "click ", so a
		// path may contain spaces, as in "Scroll View" or "Scroll Bar".
		string[] words = line.Trim().Split(' ');
		switch (words[0])
		{
			case "click":
				GameObject target = Find(line.Trim().Substring(6));
				if (target == null)
				{
					Console.WriteLine("nothing shown at " + line.Trim().Substring(6));
					return;
				}
				target.SendMessage("OnClick");
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				break;
			case "open":
				ShowWindowData data = new ShowWindowData();
				// The optional third word becomes a boxed int context: "open Shop 2" shows
				// WindowID_Shop with contextObj 2; without it the context is null.
				data.contextObj = words.Length > 2 ? (object)int.Parse(words[2]) : null;
				UIManager.GetInstance().ShowWindow((WindowID)Enum.Parse(typeof(WindowID), "WindowID_" + words[1]), data);
				break;
			// show, the help text and a failed click return before Frames, so they advance no
			// time.
			case "show":
				Console.Write(Show());
				return;
			default:
				Console.WriteLine("commands: click PATH, back, open WINDOW [N], show");
				return;
		}
		Frames();
	}

	static void Frames()
	{
		for (int i = 0; i < FRAMES; i++)
		{
			PlayerLoop.RunFrame();
		}
	}

	static string PathOf(GameObject go)
	{
		// Recurses up to the top object, joining names with "/": a root A with child B with child
		// C gives "A/B/C".
		return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
	}

	// "PATH#N/REST": REST below the Nth shown object whose path ends with PATH.
	public static GameObject Find(string path)
	{
		// Appending "#1" supplies the default index: "Start" becomes ["Start","1"], while
		// "Close#2/flag" becomes ["Close","2/flag","1"], so parts[1] holds the index and any child
		// path.
		string[] parts = (path + "#1").Split('#');
		// Matching on "/" + PATH accepts only whole trailing name segments, so "Close" matches
		// ".../Btns/Close" but not ".../Close2". Skip(N-1) picks the Nth match in the order
		// GetComponentsInChildren returns; too few matches give null.
		GameObject found = s_Root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(go => PathOf(go).EndsWith("/" + parts[0])).Skip(int.Parse(parts[1].Split('/')[0]) - 1).FirstOrDefault();
		// For "Close#2/flag" the child path is "flag", looked up under the found object with
		// transform.Find, which may take several segments.
		Transform rest = found == null || !parts[1].Contains('/') ? null : found.transform.Find(parts[1].Substring(parts[1].IndexOf('/') + 1));
		// Without a child part the match itself is returned; with one, the child must exist and be
		// active in the hierarchy, otherwise null, which Run reports as nothing shown.
		return !parts[1].Contains('/') ? found : rest != null && rest.gameObject.activeInHierarchy ? rest.gameObject : null;
	}

	// Each shown window (the message box too) and, beneath it, its active objects with their label
	// text, sprite name or Spine animation.
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		// The root's direct children are the per-type roots UIManager makes in its Awake; windows
		// and the message box are their children.
		foreach (Transform root in s_Root.transform)
		{
			foreach (Transform window in root)
			{
				// activeSelf, not activeInHierarchy, decides which windows are listed.
				if (!window.gameObject.activeSelf)
				{
					continue;
				}
				text.AppendLine(window.gameObject.name);
				// Skip(1) drops the window itself, which GetComponentsInChildren lists first.
				foreach (Transform t in window.GetComponentsInChildren<Transform>().Skip(1))
				{
					UILabel label = t.GetComponent<UILabel>();
					UISprite sprite = t.GetComponent<UISprite>();
					SkeletonAnimation spine = t.GetComponent<SkeletonAnimation>();
					// Paths are printed relative to the window by cutting its own path and the "/"
					// after it.
					text.Append("  " + PathOf(t.gameObject).Substring(PathOf(window.gameObject).Length + 1));
					// A label wins over a sprite and a sprite over a Spine animation; an object
					// with none prints its path alone.
					text.AppendLine(label ? " \"" + label.text + "\"" : sprite ? " [" + sprite.spriteName + "]" : spine ? " <" + spine.skeleton + " " + spine.state + ">" : "");
				}
			}
		}
		return text.ToString();
	}

	static GameObject Prefab(string path)
	{
		// The object is named after the last segment, so "UIPrefab/WindowID_Shop" gives
		// "WindowID_Shop", and is registered with Resources under the full path that UIManager and
		// the factories load.
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.transform.parent = s_Prefabs.transform;
		Resources.Add(path, go);
		return go;
	}

	static GameObject Window<T>(WindowID id) where T : UIBaseWindow, new()
	{
		// An enum joined to a string gives its name, so WindowID_Set becomes
		// "UIPrefab/WindowID_Set"; windowID is set here because plain UIBaseWindow sets none
		// itself.
		GameObject go = Prefab(UIManager.WINDOW_PREFAB_PATH + id);
		go.AddComponent<T>().windowID = id;
		return go;
	}

	// The object at path below parent, made where missing.
	static GameObject Node(GameObject parent, string path)
	{
		foreach (string part in path.Split('/'))
		{
			// Existing children are reused, so "Center/Btns/Close" and then "Center/Btns/LeftBtn"
			// share one Center and one Btns.
			Transform child = parent.transform.Find(part);
			if (child == null)
			{
				child = new GameObject(part).transform;
				child.parent = parent.transform;
			}
			parent = child.gameObject;
		}
		return parent;
	}

	static T Add<T>(GameObject parent, string path) where T : Component, new()
	{
		// Two Add calls on one path put both components on one object, as DragBackground's panel
		// and scroll view do.
		return Node(parent, path).AddComponent<T>();
	}

	static void Nodes(GameObject parent, params string[] paths)
	{
		foreach (string path in paths)
		{
			Node(parent, path);
		}
	}

	static void Labels(GameObject parent, params string[] paths)
	{
		foreach (string path in paths)
		{
			Add<UILabel>(parent, path);
		}
	}

	static void Sprites(GameObject parent, params string[] paths)
	{
		foreach (string path in paths)
		{
			Add<UISprite>(parent, path);
		}
	}

	static void BuildPrefabs()
	{
		// These windows need only a plain UIBaseWindow; showing one just activates its copy.
		foreach (WindowID id in new[] { WindowID.WindowID_Service, WindowID.WindowID_Set, WindowID.WindowID_UIAchievements, WindowID.WindowID_Activity, WindowID.WindowID_Lottery, WindowID.WindowID_FirstRecharge, WindowID.WindowID_VipPanel, WindowID.WindowID_Study, WindowID.WindowID_Guidance10 })
		{
			Window<UIBaseWindow>(id);
		}
		Window<UILoading>(WindowID.WindowID_Loading);

		GameObject menu = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_MainMenu);
		Nodes(menu, "Start", "Edit", "MoreGame", "About", "bottomRight/kefu", "Sprite/Effect1/glow", "Star");
		menu.AddComponent<UIMainMenu>();

		GameObject top = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_TopBar);
		Labels(top, "Diamond/count", "Gold/count");
		top.AddComponent<UITopbar>();

		GameObject level = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_Level);
		Add<UIPanel>(level, "DragBackground").relativeSize = new Vector2(1, 1);
		Add<UIScrollView>(level, "DragBackground");
		// Twenty UIItemLevel children under DragBackground are the level entries.
		for (int i = 0; i < 20; i++)
		{
			Add<UIItemLevel>(level, "DragBackground/Level" + i);
		}
		Add<UIScrollBar>(level, "Scroll Bar");
		Nodes(level, "BottomRight/MilitaryBtn/flag", "BottomLeft/Set", "BottomRight/BtnActivity", "BottomRight/Lottery/BtnLottery", "LevelAni",
			"BottomRight/Shop/effect_shop", "TopRight/shouchong", "BottomRight/Achievements/flag", "TopRight/vip", "BottomRight/BtnStudy/flag", "Star",
			"TopLeft/difficultIcon", "DD_snow/flake", "BottomLeft/SelModeBtn/bg");
		Labels(level, "TopLeft/AllStar/Count");
		Sprites(level, "BottomLeft/SelModeBtn/mode");
		// The two BestPass flags are handed to the level window directly rather than looked up by
		// name.
		level.AddComponent<UILevelWindow>().bestPassFlag = new[] { Node(level, "BestPass/Flag1"), Node(level, "BestPass/Flag2") };

		// The UpgradeItem prefab's fields point at its own children; the military window receives
		// this prefab as its UpgradeItem.
		GameObject item = Prefab("UserInterface/Prefab/UpgradeItem");
		UpgradeItem upgradeItem = item.AddComponent<UpgradeItem>();
		upgradeItem.icon = Add<UISprite>(item, "icon");
		upgradeItem.militaryIcon = Add<UISprite>(item, "militaryIcon");
		upgradeItem.selectObj = Node(item, "select");
		upgradeItem.objlock = Node(item, "lock");
		upgradeItem.mObjEnergy = Node(item, "energy");

		GameObject upgrade = Prefab("Military/Prefab/Upgrade");
		Add<SkeletonAnimation>(upgrade, "SkeletonAnimation");
		Node(upgrade, "luoxuan01/spark");

		GameObject military = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_MilitaryUpgrade);
		Add<UIGrid>(military, "Bottom/MilitaryList");
		Nodes(military, "upgradeBtn", "MoveBtn", "Center/goto", "Center/close");
		Labels(military, "Center/name", "Center/level", "Center/description", "Center/right_life/num", "Center/right_attack/num", "Center/right_defense/num",
			"Center/stuffIcon/stuffCount", "Center/goldIcon/goldCount");
		// Each of these gets an UpdateNum beside its UILabel, because UpdateNum.SetCount writes
		// the label on its own object.
		foreach (string path in new[] { "Center/life", "Center/attack", "Center/defense", "Top/Stuff1", "Top/Stuff2", "Top/Stuff3" })
		{
			Add<UILabel>(military, path);
			Add<UpdateNum>(military, path);
		}
		Sprites(military, "Center/stuffIcon", "Center/icon");
		military.AddComponent<UIMilitaryUpgrade>().UpgradeItem = item;

		GameObject exchange = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_DiamondExchange);
		Add<TweenScale>(exchange, "Center");
		Nodes(exchange, "Center/Btns/Close", "Center/Btns/LeftBtn");
		Labels(exchange, "Center/Diamond/count", "Center/Stuff/count", "Center/Stuff2/count", "Center/Stuff3/count");
		Sprites(exchange, "Center/Stuff/icon", "Center/Stuff2/icon", "Center/Stuff3/icon");
		exchange.AddComponent<UIDiamondExchange>();

		GameObject tab = Prefab("UserInterface/Prefab/ShopTab");
		ShopTab shopTab = tab.AddComponent<ShopTab>();
		shopTab.lblCount = Add<UILabel>(tab, "count");
		shopTab.texIcon = Add<UISprite>(tab, "icon");
		shopTab.selectedFrame = Node(tab, "select");
		tab.AddComponent<UIDragScrollView>();

		GameObject shopItem = ShopItemPrefab<ShopItem>("UserInterface/Prefab/ShopItem");
		GameObject giftPack = ShopItemPrefab<ShopItem2>("UserInterface/Prefab/ShopItem2");
		giftPack.GetComponent<ShopItem2>().giftGrid = Add<UIGrid>(giftPack, "gifts");
		GameObject gift = Prefab("UserInterface/Prefab/giftitem");
		GiftItem giftItem = gift.AddComponent<GiftItem>();
		giftItem.icon = Add<UISprite>(gift, "icon");
		giftItem.label = Add<UILabel>(gift, "count");

		GameObject shop = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_Shop);
		// The shop's Center tweens in from 720 units below.
		Add<TweenPosition>(shop, "Center").from = new Vector3(0, -720, 0);
		Nodes(shop, "topLeft/Close", "Center/Close2");
		Add<UIScrollView>(shop, "Center/Scroll View");
		Add<UIGrid>(shop, "Center/Scroll View/Grid");
		Add<UIGrid>(shop, "Center/ItemGrid");
		Add<UIGrid>(shop, "Center/GiftGrid");
		Labels(shop, "Center/explain");
		UIShop uiShop = shop.AddComponent<UIShop>();
		uiShop.tabPrefab = tab;
		uiShop.itemPrefab = shopItem;

		GameObject strategy = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_Strategy);
		// The strategy window tweens its whole root in from 1280 units to the right.
		strategy.AddComponent<TweenPosition>().from = new Vector3(1280, 0, 0);
		Nodes(strategy, "close");
		Sprites(strategy, "text", "view");
		strategy.AddComponent<UIStrategy>();

		GameObject game = Prefab(UIManager.WINDOW_PREFAB_PATH + WindowID.WindowID_Game);
		Add<ShopPop>(game, "ShopPop");
		// The labels are named after item ids 40000 and 40001 because ShopPop.SetItemCount looks
		// its label up by the id.
		Labels(game, "ShopPop/40000", "ShopPop/40001");
		game.AddComponent<UIGame>();

		// The names match the lookups in UIManager.ShowMessageBox and SetMessageButton; the box
		// has no window script, since UIManager shows it directly.
		GameObject box = Prefab(UIManager.MESSAGE_BOX_PATH);
		Labels(box, "title", "text", "Btn1/Label", "Btn2/Label");
	}

	/// <summary>
	/// Fills the fields ShopItem and its subclass ShopItem2 share; the caller sets ShopItem2's gift
	/// grid afterwards.
	/// </summary>
	static GameObject ShopItemPrefab<T>(string path) where T : ShopItem, new()
	{
		GameObject go = Prefab(path);
		T item = go.AddComponent<T>();
		item.lblCount = Add<UILabel>(go, "count");
		item.texIcon = Add<UISprite>(go, "icon");
		item.moneyIcon = Add<UISprite>(go, "moneyIcon");
		item.moneyText = Add<UILabel>(go, "money");
		item.selectForm = Node(go, "select");
		item.privilege = Add<UILabel>(go, "privilege");
		return go;
	}
}
