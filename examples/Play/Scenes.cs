// What each scene holds, built as Unity would load it: the objects, children and inspector wiring
// that the scripts look up or are given. Meshes, pictures and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Each method builds one scene's objects in code. Register pairs every scene name with its
/// builder, and Play.Main calls it before it loads startScene.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// These names serve three purposes: Register uses them as scene names, StartScene uses them as
	/// GolfyGameManager.levels entries, and Level uses them as the root object's name. Register
	/// registers only indices 0 and 1, so a new entry here also needs its own RegisterScene line.
	/// </summary>
	public static readonly string[] Levels = { "Level1", "Level2" };

	public static void Register()
	{
		Host.RegisterScene("startScene", StartScene);
		Host.RegisterScene("GameScene", GameScene);
		// Each lambda passes a fixed index, so loading "Level2" runs Level(1) and builds the
		// components that only index 1 gets.
		Host.RegisterScene(Levels[0], () => Level(0));
		Host.RegisterScene(Levels[1], () => Level(1));
		Host.RegisterScene("HoloHop", HoloHopScene);
	}

	// Building blocks.
	static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// SetParent with worldPositionStays false keeps the new object's local position, rotation
		// and scale at their defaults, relative to the parent.
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}
	/// <summary>
	/// The RectTransform is given at construction, so every UI object has one before any Graphic is
	/// added. If no size is given, the object is 100 by 60.
	/// </summary>
	static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 60)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		// The position is set after parenting, so it is relative to the parent. Objects with no
		// parent, such as the canvases, get a world position.
		go.transform.localPosition = new Vector3(x, y, 0);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		// The layer is looked up by name, which puts UI objects on the same layer Unity's own UI
		// objects use.
		go.layer = LayerMask.NameToLayer("UI");
		return go;
	}
	/// <summary>
	/// This method walks a slash-separated path one name at a time. It reuses a direct child that
	/// has the name and otherwise creates a zero-sized UI object, then returns the last object. For
	/// example, on an empty menu "pop_up/pop_up/base_3" creates three nested objects, and calling
	/// it again with "pop_up/pop_up/base_3/tabs" reuses those three and adds only "tabs".
	/// </summary>
	static GameObject Path(Transform parent, string path)
	{
		foreach (string part in path.Split('/')) parent = (parent.Find(part) ?? UI(part, parent, 0, 0, 0, 0).transform);
		return parent.gameObject;
	}
	static Text Label(Transform parent, string name, string text = "", float x = 0, float y = 0)
	{
		Text t = UI(name, parent, x, y).AddComponent<Text>();
		// With raycastTarget off, a label never catches pointer hits meant for a button or toggle
		// beneath it.
		t.raycastTarget = false;
		t.text = text;
		return t;
	}
	static TextMeshProUGUI Tmp(Transform parent, string name, string text = "", float x = 0, float y = 0)
	{
		// Raycasts are turned off for the same reason as on Label.
		TextMeshProUGUI t = UI(name, parent, x, y).AddComponent<TextMeshProUGUI>();
		t.raycastTarget = false;
		t.text = text;
		return t;
	}
	static Image Picture(Transform parent, string name, float x = 0, float y = 0)
	{
		// The Image is left without a sprite. Play.Show prints "(picture)" only once a script
		// assigns one.
		Image i = UI(name, parent, x, y).AddComponent<Image>();
		i.raycastTarget = false;
		return i;
	}
	static Button Btn(Transform parent, string name, UnityAction action, float x = 0, float y = 0)
	{
		GameObject go = UI(name, parent, x, y);
		// The Image is the graphic on the button's own object that takes the pointer hits for the
		// Button added next.
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		// A null action leaves onClick empty. The shop buttons rely on this and add their own call
		// after their IAPButton exists.
		if (action != null) b.onClick.persistentCalls.Add(action);
		return b;
	}
	static Toggle Tgl(Transform parent, string name, bool on, float x = 0, float y = 0)
	{
		GameObject go = UI(name, parent, x, y);
		go.AddComponent<Image>();
		Toggle t = go.AddComponent<Toggle>();
		// isOn is set before any caller adds a listener, just like a value saved in the scene.
		t.isOn = on;
		return t;
	}
	static Menu MenuOf(Transform flow, string name, bool popup, bool currency = false)
	{
		// Every menu is a full 1080 by 1920 child of the flow. The two flags are passed straight
		// through to Menu.
		Menu m = UI(name, flow, 0, 0, 1080, 1920).AddComponent<Menu>();
		m.isPopup = popup;
		m.showCurrency = currency;
		return m;
	}
	/// <summary>
	/// Each call makes a separate Standard material named after its object, so no two shapes share
	/// one.
	/// </summary>
	static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }
	static GameObject Shape(string name, Transform parent, Mesh mesh, Vector3 position, Vector3 scale)
	{
		GameObject go = Obj(name, parent);
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		// sharedMesh and sharedMaterial are assigned directly, so building a shape never copies
		// the mesh or the new material.
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
		return go;
	}
	static ParticleSystem Particles(string name, Transform parent) { return Obj(name, parent).AddComponent<ParticleSystem>(); }
	/// <summary>
	/// The clip is 4410 samples in one channel at 44100 Hz, which is 0.1 s long.
	/// </summary>
	static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }
	/// <summary>
	/// This method builds a Button with a child called "Toggle" holding a CustomToggleController.
	/// Play.Show prints that controller's isEnabled as "(on)" or "(off)" on the child's path.
	/// </summary>
	static CustomToggleController SoundToggle(Transform menu, string name, UnityAction action, float y)
	{
		Button b = Btn(menu, name, action, 0, y);
		GameObject t = UI("Toggle", b.transform, 0, 0, 80, 40);
		CustomToggleController c = t.AddComponent<CustomToggleController>();
		c.background = t.AddComponent<Image>();
		// The background Image stops taking raycasts so that clicks fall through to the parent
		// button.
		c.background.raycastTarget = false;
		c.background.color = Color.white;
		c.icon = Picture(t.transform, "Icon");
		c.icon.material = Mat("icon");
		c.disabledColor = Color.gray;
		t.AddComponent<UIGradient>();
		return c;
	}
	/// <summary>
	/// A friend slot is an Image plus a "Name" text. When withToggle is true it also gets a ticked
	/// toggle 40 units below. SendLivesController receives the whole panel, while the inbox summary
	/// keeps only its image.
	/// </summary>
	static FriendPanelController FriendPanel(Transform parent, string name, float x, bool withToggle)
	{
		GameObject go = UI(name, parent, x, 0);
		FriendPanelController f = go.AddComponent<FriendPanelController>();
		f.image = go.AddComponent<Image>();
		f.image.raycastTarget = false;
		f.name = Tmp(go.transform, "Name");
		if (withToggle) f.toggle = Tgl(go.transform, "Toggle", true, 0, -40);
		return f;
	}

	static void StartScene()
	{
		// The canvas has no parent and is centred on the screen at full screen size. The
		// GraphicRaycaster lets pointer input reach its buttons and toggles.
		Canvas canvas = UI("Canvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height).AddComponent<Canvas>();
		canvas.gameObject.AddComponent<GraphicRaycaster>();
		Transform ui = canvas.transform;

		// The managers come first, as the project's execution order runs GlobalManager before the rest.
		GameObject managers = Obj("GlobalManager");
		// Every manager sits on the one GlobalManager object, so each one is handed to
		// GlobalManager directly as a component reference.
		GlobalManager gm = managers.AddComponent<GlobalManager>();
		gm.facebookClient = managers.AddComponent<FacebookClient>();
		gm.backend = managers.AddComponent<HeroicBackend>();
		gm.requestManager = managers.AddComponent<RequestManager>();
		gm.requestManager.fileName = "/requests.dat";
		gm.dataStore = managers.AddComponent<DataStore>();
		gm.trackingManager = managers.AddComponent<TrackingManager>();
		gm._menuManager = managers.AddComponent<MenuManager>();
		// The notification texts are given to the component here, as they would be in the
		// inspector.
		AndroidLocalNotificationManager notifications = managers.AddComponent<AndroidLocalNotificationManager>();
		notifications.Title = "Golf";
		notifications.comeAndPlay = "Come back and play!";
		notifications.livesFull = "Your lives are full!";
		GameObject profile = Obj("Profile", managers.transform);
		gm.profileManager = profile.AddComponent<ProfileManager>();
		profile.AddComponent<Regeneration>();
		GameObject sound = Obj("Sound", managers.transform);
		sound.AddComponent<AudioSource>();
		// The chained assignment stores the same SoundManager in gm.soundManager and in the local
		// sm.
		SoundManager sm = gm.soundManager = sound.AddComponent<SoundManager>();
		sm.bumperHit = Clip("bumperHit"); sm.winPopup = Clip("winPopup"); sm.losePopup = Clip("losePopup");
		sm.highscore = Clip("highscore"); sm.gem = Clip("gem"); sm.death = Clip("death");
		sm.ballSoundSet = new[] { Clip("ball1"), Clip("ball2"), Clip("ball3") };
		GameObject music = Obj("Music", managers.transform);
		// The music object's AudioSource gets its clip and loops. MusicManager is then added to
		// that same object.
		music.AddComponent<AudioSource>().clip = Clip("music");
		music.GetComponent<AudioSource>().loop = true;
		gm.musicManager = music.AddComponent<MusicManager>();
		// The three pack amounts, 200, 600 and 1000, match the three shop product ids built
		// further down.
		gm.economy = new Economy { pack1 = 200, pack2 = 600, pack3 = 1000, freeUpTo = 1, boosterPrice = 50, egpPrice = 100, spinPrice = 30 };
		gm.UICamera = Obj("UICamera").AddComponent<Camera>();
		gm.logo = Picture(ui, "Logo", 0, 700).gameObject;

		// The skin collection exists only in memory and holds two skins, with ids 1 and 2.
		GameCollection collection = ScriptableObject.CreateInstance<GameCollection>();
		collection.availableSkins = new List<PlayerSkin> { SkinPrefab(1), SkinPrefab(2) };
		gm.collection = collection;

		// The gems panel sits directly on the canvas rather than under the flow, so turning the
		// flow off does not hide it. The flow still keeps a reference to it.
		GameObject gemsPanelObj = UI("GemsPanel", ui, 350, 900);
		GemsPanel gemsPanel = gemsPanelObj.AddComponent<GemsPanel>();
		gemsPanel.gemsText = Label(gemsPanelObj.transform, "Gems");
		// An Animator is added to the gems text; GemsPanel is given the Text.
		gemsPanel.gemsText.gameObject.AddComponent<Animator>();

		// The flow starts inactive, and under it only the main menu is shown; GlobalManager wakes it.
		GameObject flowObj = UI("Flow", ui, 0, 0, 1080, 1920);
		Flow flow = gm.gameFlow = flowObj.AddComponent<Flow>();
		flow.gemsPanel = gemsPanelObj;
		Transform f = flowObj.transform;

		GameObject golfy = Obj("GolfyGameManager");
		GolfyGameManager game = gm.gameManager = golfy.AddComponent<GolfyGameManager>();
		game.backendApiKey = "golf-api-key";
		game.leaderboardId = "levels";
		// GolfyGameManager receives one plain Object per level, which carries only that level's
		// name.
		game.levels = Levels.Select(l => new UnityEngine.Object { name = l }).ToList();

		// Main menu: the level map, the inbox summary and the buttons.
		flow.mainMenu = MenuOf(f, "MainMenu", false, true);
		Transform main = flow.mainMenu.transform;
		game.gemsText = Tmp(main, "Gems", "", 0, 880);
		// Nine buttons sit in the bottom row, 100 units apart, from x = -450 for btn_facebook to x
		// = 350 for btn_collection.
		Transform bottom = UI("HudBottom", main, 0, -880, 1080, 100).transform;
		Btn(bottom, "btn_facebook", gm.facebookClient.Login, -450);
		Btn(bottom, "btn_inbox", gm.GoToInbox, -350);
		Btn(bottom, "btn_settings", gm.GoToSettings, -250);
		Btn(bottom, "btn_shop", gm.GoToShop, -150);
		Btn(bottom, "btn_leaderboard", gm.GoToLeaderBoard, -50);
		Btn(bottom, "btn_daily", gm.GoToDailyReward, 50);
		Btn(bottom, "btn_lives", () => gm.GoToLivesMenu(), 150);
		Btn(bottom, "btn_sendlives", gm.GoToSendLivesToMany, 250);
		Btn(bottom, "btn_collection", gm.GoToCollection, 350);
		GameObject inbox = UI("InboxSummary", main, 0, -760, 600, 80);
		InboxController inboxController = game.inboxController = inbox.AddComponent<InboxController>();
		inboxController.fbClient = gm.facebookClient;
		inboxController.infoText = Tmp(inbox.transform, "Info");
		// The four images sit 100 units apart, at x = -150, -50, 50 and 150. The summary panels
		// get no toggle.
		inboxController.friendImages = Enumerable.Range(0, 4).Select(i => FriendPanel(inbox.transform, "Friend" + i, -150 + i * 100, false).image).ToList();
		GameObject map = UI("Map", main, 0, 0, 1000, 1400);
		ScrollRect scroll = map.AddComponent<ScrollRect>();
		scroll.viewport = (RectTransform)UI("Viewport", map.transform, 0, 0, 1000, 1400).transform;
		// The content is 3000 tall inside a 1400-tall viewport, so the map can scroll through 1600
		// units vertically.
		scroll.content = (RectTransform)UI("Content", scroll.viewport, 0, 0, 1000, 3000).transform;
		LevelSelectMap levelMap = map.AddComponent<LevelSelectMap>();
		levelMap.scrollRect = scroll;
		levelMap.content = scroll.content;
		levelMap.markerMoveSpeed = 500;
		levelMap.mapMarker = UI("Marker", map.transform);
		levelMap.itemPrefab = PinPrefab();
		// The filler's builder is null, so the filler is just a RectTransform object.
		levelMap.fillerPrefab = Host.Prefab("Filler", null, typeof(RectTransform));

		// The end of a run, settings, daily reward, collection and shop.
		flow.endMenu = MenuOf(f, "EndMenu", false);
		// Nothing here assigns the end menu's ScoreText and TimerText labels to a field; only
		// their names connect them.
		Label(flow.endMenu.transform, "ScoreText", "", 0, 200);
		Label(flow.endMenu.transform, "TimerText", "", 0, 100);
		Btn(flow.endMenu.transform, "btn_retry", gm.Retry, 0, -100);
		Btn(flow.endMenu.transform, "btn_menu", gm.GoToMainMenu, 0, -200);

		flow.settingsMenu = MenuOf(f, "SettingsMenu", true);
		Transform settings = flow.settingsMenu.transform;
		SoundToggle(settings, "btn_sound", gm.SwitchSound, 300);
		SoundToggle(settings, "btn_music", gm.SwitchMusic, 200);
		Btn(settings, "btn_logout", gm.facebookClient.Logout, 100);
		Btn(settings, "btn_invite", gm.GoToFacebookConnect, 0);
		Btn(settings, "btn_reset", gm.Reset, -100);
		Btn(settings, "btn_cheatwin", gm.CheatWin, -200);
		Btn(settings, "btn_gems", gm.Add200gems, -300);
		// Every back button in the popups calls the same MenuManager.GoBack.
		Btn(settings, "btn_back", gm._menuManager.GoBack, -400);

		flow.dailyRewardMenu = MenuOf(f, "DailyRewardMenu", false, true);
		// SpinnerMenu goes on the daily reward menu's own object. Both spin buttons call its Spin,
		// and it keeps them as GameObjects rather than Buttons.
		SpinnerMenu spinnerMenu = flow.dailyRewardMenu.gameObject.AddComponent<SpinnerMenu>();
		spinnerMenu.spinText = Label(flow.dailyRewardMenu.transform, "SpinPrice", "", 0, -500);
		spinnerMenu.spinButton = Btn(flow.dailyRewardMenu.transform, "btn_spin", spinnerMenu.Spin, 0, -600).gameObject;
		spinnerMenu.spinButtonFree = Btn(flow.dailyRewardMenu.transform, "btn_spin_free", spinnerMenu.Spin, 0, -700).gameObject;
		Btn(flow.dailyRewardMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);
		spinnerMenu.spinner = SpinnerWheel(flow.dailyRewardMenu.transform);

		flow.collectionMenu = MenuOf(f, "CollectionMenu", false);
		Btn(flow.collectionMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.shopMenu = MenuOf(f, "ShopMenu", false, true);
		// The loop builds one shop button per pack, 100 units apart. For example, i = 0 gives
		// btn_gems200 at y = 300, and i = 2 gives btn_gems1000 at y = 100.
		string[] packs = { "gems200", "gems600", "gems1000" };
		for (int i = 0; i < packs.Length; i++)
		{
			// The button is built with no action because the call it needs, iap.PurchaseProduct,
			// only exists once the IAPButton is added on the next line.
			Button b = Btn(flow.shopMenu.transform, "btn_" + packs[i], null, 0, 300 - i * 100);
			IAPButton iap = b.gameObject.AddComponent<IAPButton>();
			iap.productId = "com.garralin.templeroll." + packs[i];
			// Completed and failed purchases from every pack go to the same two GlobalManager
			// methods. Each receives the Product, so the methods can tell the packs apart.
			iap.onPurchaseComplete.persistentCalls.Add((UnityAction<Product>)gm.PurchaseComplete);
			iap.onPurchaseFailed.persistentCalls.Add((UnityAction<Product, PurchaseFailureReason>)gm.PurchaseFailed);
			b.onClick.persistentCalls.Add((UnityAction)iap.PurchaseProduct);
		}
		Btn(flow.shopMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		// Playing: pause menu and the in-game HUD.
		flow.pauseMenu = MenuOf(f, "PauseMenu", false);
		Transform pause = flow.pauseMenu.transform;
		SoundToggle(pause, "btn_sound", gm.SwitchSound, 300);
		SoundToggle(pause, "btn_music", gm.SwitchMusic, 200);
		Btn(pause, "btn_resume", gm.GoToResumeGame, 100);
		Btn(pause, "btn_restart", gm.RestartGame, 0);
		Btn(pause, "btn_menu", gm.GoToMainMenu, -100);

		flow.ingameHUD = MenuOf(f, "IngameHUD", false);
		Transform hudT = flow.ingameHUD.transform;
		// InGameHUD goes on the HUD menu's own object and is also handed to the game manager.
		InGameHUD hud = game.hud = flow.ingameHUD.gameObject.AddComponent<InGameHUD>();
		hud.topPart = UI("TopPart", hudT, 0, 850, 1080, 200);
		hud.moves = Tmp(hud.topPart.transform, "Moves", "", -300, 0);
		hud.gems = Tmp(hud.topPart.transform, "Gems", "", -100, 0);
		Btn(hud.topPart.transform, "btn_pause", gm.GoToPauseGame, 100);
		Btn(hud.topPart.transform, "btn_booster", gm.GoToBoosterMenu, 200);
		Btn(hud.topPart.transform, "btn_undo", gm.RedoLast, 300);
		Btn(hud.topPart.transform, "btn_restart", gm.RestartGame, 400);
		// Each slider is built with its continue button wired to that slider's own OnWin or
		// OnLose. Both sliders start inactive, so Play.Show lists neither until a script turns it
		// on.
		hud.winSlider = UI("WinSlider", hudT, 0, 600, 1080, 100);
		SliderController winSlider = hud.winSlider.AddComponent<SliderController>();
		game.gemsWinSlider = Tmp(hud.winSlider.transform, "Gems");
		Btn(hud.winSlider.transform, "btn_continue", winSlider.OnWin, 300);
		hud.winSlider.SetActive(false);
		hud.failSlider = UI("FailSlider", hudT, 0, 600, 1080, 100);
		SliderController failSlider = hud.failSlider.AddComponent<SliderController>();
		Btn(hud.failSlider.transform, "btn_continue", failSlider.OnLose, 300);
		hud.failSlider.SetActive(false);
		// The moves-left Animator starts disabled.
		hud.movesLeft = UI("MovesLeft", hudT, -300, 750).AddComponent<Animator>();
		hud.movesLeft.enabled = false;
		// As on the end menu, these three labels are kept only by name.
		Label(hudT, "force", "", 0, 700);
		Label(hudT, "ScoreText", "", 0, 650);
		Label(hudT, "TimerText", "", 0, 600);

		flow.tutorialMenu = MenuOf(f, "TutorialMenu", false);

		// Social popups.
		flow.inboxMenu = MenuOf(f, "InboxMenu", true);
		// FriendSelectorController sits on the inbox menu itself and is given the Facebook client
		// and GlobalManager.
		FriendSelectorController selector = flow.inboxMenu.gameObject.AddComponent<FriendSelectorController>();
		selector.facebookClient = gm.facebookClient;
		selector.globalManager = gm;
		// This creates the nested six-level path, with "pop_up" twice and a name that contains a
		// space. To reach it, Play.Find accepts "Scroll_View" for "Scroll View".
		Path(flow.inboxMenu.transform, "pop_up/pop_up/base_3/Scroll View/Viewport/Content");
		selector.noRequestsText = Label(flow.inboxMenu.transform, "NoRequests", "No requests", 0, 400).gameObject;
		// Each friend row holds a "name" label, a picture carrying a FacebookImage, and a ticked
		// toggle at x = 200.
		selector.friendPrefab = Host.Prefab("FriendRow", p =>
		{
			Label(p.transform, "name");
			UI("Picture", p.transform).AddComponent<FacebookImage>().userId = "";
			Tgl(p.transform, "Toggle", true, 200);
		}, typeof(RectTransform));
		Btn(flow.inboxMenu.transform, "btn_send", selector.SendHelp, 0, -700);
		Btn(flow.inboxMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.livesMenu = MenuOf(f, "LivesMenu", true);
		LivesMenuController lives = flow.livesMenu.gameObject.AddComponent<LivesMenuController>();
		lives.content = UI("Content", flow.livesMenu.transform, 0, 0, 800, 1000).transform;
		// The gift row is built first. Its RequestController is then taken from the built object,
		// and its accept button calls Accept on that same component.
		lives.requestPrefab = Host.Prefab("GiftRow", p =>
		{
			RequestController r = p.AddComponent<RequestController>();
			r.infoText = Label(p.transform, "Info");
			Btn(p.transform, "btn_accept", r.Accept, 300);
		}, typeof(RectTransform)).GetComponent<RequestController>();
		Btn(flow.livesMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.outOfLivesMenu = MenuOf(f, "OutOfLivesMenu", true);
		Btn(flow.outOfLivesMenu.transform, "btn_buy", gm.BuyLives, 0, 0);
		Btn(flow.outOfLivesMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.facebookPopup = MenuOf(f, "FacebookPopup", true);
		Btn(flow.facebookPopup.transform, "btn_login", gm.facebookClient.Login, 0, 0);
		Btn(flow.facebookPopup.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.leaderBoardPopup = MenuOf(f, "LeaderBoardPopup", true);
		LeaderboardController board = flow.leaderBoardPopup.gameObject.AddComponent<LeaderboardController>();
		Transform baseT = Path(flow.leaderBoardPopup.transform, "pop_up/pop_up/base_3").transform;
		// The right tab looks up "tabs" with Find, which works only because Path created "tabs"
		// earlier on this line for the left tab.
		Toggle left = Tgl(Path(baseT, "tabs").transform, "tab_left", true, -100), right = Tgl(baseT.Find("tabs"), "tab_right", false, 100);
		Toggle friendsOnly = Tgl(Path(baseT, "friends_only_panel").transform, "Toggle", false);
		// The friends-only toggle sends its new value to the leaderboard controller.
		friendsOnly.onValueChanged.persistentCalls.Add((UnityAction<bool>)board.OnFriendsValueChanged);
		Btn(baseT, "btn_facebook", gm.facebookClient.Login, 0, -600);
		// "Scroll View_all_time" holds the all-time board and "Scroll View" holds the daily one.
		// Each gets a Viewport/Content path for the rows.
		GameObject allTime = Path(baseT, "Scroll View_all_time"), daily = Path(baseT, "Scroll View");
		Path(allTime.transform, "Viewport/Content");
		Path(daily.transform, "Viewport/Content");
		// The daily board starts hidden to match the left tab, which starts ticked.
		daily.SetActive(false);
		// Each tab shows its board and unticks the other.
		left.onValueChanged.persistentCalls.Add((UnityAction<bool>)(on => { allTime.SetActive(on); right.isOn = !on; }));
		// Suppose a click ticks the right tab. Its listener shows the daily board and unticks the
		// left tab. The left tab's listener then hides the all-time board and sets right.isOn to
		// true, which it already is. Unity's Toggle raises no event when it is set to the value it
		// already has, so the chain stops there.
		right.onValueChanged.persistentCalls.Add((UnityAction<bool>)(on => { daily.SetActive(on); left.isOn = !on; }));
		// A score row holds a name label at x = -200, a score label at x = 200 and an image at x =
		// -400.
		board.scoreElementPrefab = Host.Prefab("ScoreRow", p =>
		{
			Label(p.transform, "name", "", -200);
			Label(p.transform, "score", "", 200);
			Picture(p.transform, "Image", -400);
		}, typeof(RectTransform));
		Btn(flow.leaderBoardPopup.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.egpPopup = MenuOf(f, "EgpPopup", true);
		Btn(flow.egpPopup.transform, "btn_playon", () => gm.GoToContinueGame(), 0, 100);
		Btn(flow.egpPopup.transform, "btn_ad", gm.WatchAd, 0, 0);
		Btn(flow.egpPopup.transform, "btn_close", gm.CloseEgp, 0, -100);
		flow.egpPopup_ftue = MenuOf(f, "EgpPopupFtue", true);
		flow.notEnoughGemsPopup = MenuOf(f, "NotEnoughGemsPopup", true);

		flow.rewardPopup = MenuOf(f, "RewardPopup", true);
		RewardPopupFor(flow.rewardPopup.transform, gm);

		flow.passedFriendPopup = MenuOf(f, "PassedFriendPopup", true);
		FriendsPassedController passed = flow.passedFriendPopup.gameObject.AddComponent<FriendsPassedController>();
		passed.yourImage = Picture(flow.passedFriendPopup.transform, "You", -200, 200);
		passed.friendImages = new List<Image> { Picture(flow.passedFriendPopup.transform, "Friend", 200, 200) };
		passed.text = Tmp(flow.passedFriendPopup.transform, "Text", "", 0, 0);
		Btn(flow.passedFriendPopup.transform, "btn_share", passed.SharePassed, 0, -100);
		Btn(flow.passedFriendPopup.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.sendLivesToMany = MenuOf(f, "SendLivesToMany", true);
		SendLivesController send = flow.sendLivesToMany.gameObject.AddComponent<SendLivesController>();
		// The four send-lives panels are 200 units apart, at x = -300, -100, 100 and 300, and each
		// has a ticked toggle.
		send.friends = Enumerable.Range(0, 4).Select(i => FriendPanel(flow.sendLivesToMany.transform, "Friend" + i, -300 + i * 200, true)).ToList();
		Btn(flow.sendLivesToMany.transform, "btn_send", send.SendLives, 0, -700);
		Btn(flow.sendLivesToMany.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.boosterMenu = MenuOf(f, "BoosterMenu", true);
		Btn(flow.boosterMenu.transform, "btn_moves", game.Buy3Moves, 0, 100);
		// The larger-hole booster always passes 1.5 to BiggerHole.
		Btn(flow.boosterMenu.transform, "btn_hole", () => gm.BiggerHole(1.5f), 0, 0);
		Btn(flow.boosterMenu.transform, "btn_back", gm._menuManager.GoBack, 0, -800);

		flow.loadingScreen = MenuOf(f, "LoadingScreen", true);
		Label(flow.loadingScreen.transform, "Text", "Loading...");
		flow.inviteFriends = MenuOf(f, "InviteFriends", true);
		Btn(flow.inviteFriends.transform, "btn_back", gm._menuManager.GoBack, 0, -800);
		// This must run while the flow is still active. GetComponentsInChildren without
		// includeInactive skips inactive objects, so it would find no menus after the next line.
		// It leaves only the main menu active.
		foreach (Menu menu in flowObj.GetComponentsInChildren<Menu>()) menu.gameObject.SetActive(menu == flow.mainMenu);
		flowObj.SetActive(false);

		// The Facebook SDK's Pay example menu.
		Obj("PayExample").AddComponent(Type.GetType("Facebook.Unity.Example.Pay, Assembly-CSharp"));
	}

	/// <summary>
	/// A skin is a cube mesh child plus a PlayerSkin with a linear explode curve from 0 to 1. Its
	/// particle pivot carries a Trail particle system.
	/// </summary>
	static PlayerSkin SkinPrefab(int id)
	{
		return Host.Prefab("Skin" + id, p =>
		{
			Shape("Mesh", p.transform, Mesh.CreateCube(), Vector3.zero, Vector3.one);
			PlayerSkin skin = p.AddComponent<PlayerSkin>();
			skin.skinID = id;
			skin.explodeCurve = AnimationCurve.Linear(0, 0, 1, 1);
			skin.particlesPivot = Obj("Particles", p.transform).transform;
			Particles("Trail", skin.particlesPivot);
		}).GetComponent<PlayerSkin>();
	}

	/// <summary>
	/// A level pin is an Image and Button root with a "Number" text. It has locked, unlocked and
	/// glow children, and a marker point 80 units up. It also has three friend slots 80 units apart
	/// along y = -80, each slot holding a Picture.
	/// </summary>
	static GameObject PinPrefab()
	{
		return Host.Prefab("Pin", p =>
		{
			p.AddComponent<Image>();
			p.AddComponent<Button>();
			Tmp(p.transform, "Number");
			LevelPin pin = p.AddComponent<LevelPin>();
			pin.locked = UI("Locked", p.transform);
			pin.unlocked = UI("Unlocked", p.transform);
			pin.selectedGlow = UI("Glow", p.transform);
			pin.markerPosition = UI("MarkerPosition", p.transform, 0, 80);
			pin.friendImages = Enumerable.Range(0, 3).Select(i =>
			{
				GameObject slot = UI("Friend" + i, p.transform, -80 + i * 80, -80);
				Picture(slot.transform, "Picture");
				return slot;
			}).ToList();
		}, typeof(RectTransform));
	}

	static Spinner SpinnerWheel(Transform menu)
	{
		GameObject go = Obj("Spinner", menu);
		Spinner spinner = go.AddComponent<Spinner>();
		// The wheel is split into 6 sections. Both the real wheel and the fake wheel are quads
		// scaled 4 times and share the spinner's position.
		spinner.sections = 6;
		spinner.renderCam = Obj("RenderCamera", go.transform).AddComponent<Camera>();
		spinner.spinnerObject = Shape("Wheel", go.transform, Mesh.CreateQuad(), Vector3.zero, Vector3.one * 4);
		spinner.fakeSpinner = Shape("FakeWheel", go.transform, Mesh.CreateQuad(), Vector3.zero, Vector3.one * 4);
		spinner.blurMat = Mat("blur");
		spinner.spinCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		spinner.sparks1 = Particles("Sparks1", go.transform);
		spinner.sparks2 = Particles("Sparks2", go.transform);
		spinner.backgroundParticles = Particles("Background", go.transform);
		spinner.rewardsPrefab = Host.Prefab("Reward", p =>
		{
			SpinnerRewards r = p.AddComponent<SpinnerRewards>();
			r.booster_1 = Obj("Booster1", p.transform); r.booster_2 = Obj("Booster2", p.transform); r.booster_3 = Obj("Booster3", p.transform);
			// Each gem reward shows its count through a TextMesh, which Play.Show prints like any
			// other text.
			r.gems_1 = Obj("Gems1", p.transform); r.gems_1_text = r.gems_1.AddComponent<TextMesh>();
			r.gems_2 = Obj("Gems2", p.transform); r.gems_2_text = r.gems_2.AddComponent<TextMesh>();
			r.skin = Obj("Skin", p.transform);
		}).GetComponent<SpinnerRewards>();
		return spinner;
	}

	static void RewardPopupFor(Transform menu, GlobalManager gm)
	{
		RewardPopup r = menu.gameObject.AddComponent<RewardPopup>();
		// The helper "three" makes children numbered from 1. For example, three("Booster", t)
		// gives Booster1, Booster2 and Booster3 under t.
		Func<string, Transform, GameObject[]> three = (name, parent) => Enumerable.Range(1, 3).Select(i => UI(name + i, parent)).ToArray();
		// All three main reward panels sit at the same spot, y = 300. The bonus panels with and
		// without friends share y = 0.
		r.Main_SkinReward = UI("Main_SkinReward", menu, 0, 300);
		r.Main_Skin_Pivot = Obj("Pivot", r.Main_SkinReward.transform);
		r.Main_BoosterReward = UI("Main_BoosterReward", menu, 0, 300);
		r.Main_BoosterReward_Booster = three("Booster", r.Main_BoosterReward.transform);
		r.Main_GemReward = UI("Main_GemReward", menu, 0, 300);
		r.Main_GemReward_Text = Label(r.Main_GemReward.transform, "Text");
		r.Bonus_Friends = UI("Bonus_Friends", menu, 0, 0);
		r.Bonus_Friends_Booster = three("Booster", r.Bonus_Friends.transform);
		r.Bonus_Friends_Gem = UI("Gem", r.Bonus_Friends.transform);
		r.Bonus_Friends_Gem_Text = Label(r.Bonus_Friends_Gem.transform, "Text");
		// The bonus row has three friend pictures, each a FacebookImage.
		r.Bonus_Friends_Images = Enumerable.Range(0, 3).Select(i => UI("Friend" + i, r.Bonus_Friends.transform).AddComponent<FacebookImage>()).ToArray();
		r.Bonus_Friends_Plus_Text = Label(r.Bonus_Friends.transform, "Plus", "+");
		r.Bonus_NoFriends = UI("Bonus_NoFriends", menu, 0, 0);
		r.Bonus_NoFriends_Booster = three("Booster", r.Bonus_NoFriends.transform);
		r.Bonus_NoFriends_Gem = UI("Gem", r.Bonus_NoFriends.transform);
		r.Bonus_NoFriends_Gem_Text = Label(r.Bonus_NoFriends_Gem.transform, "Text");
		Btn(menu, "btn_back", gm._menuManager.GoBack, 0, -800);
	}

	// GameScene: the game camera, the input canvas and the ball.
	static void GameScene()
	{
		GameObject cam = Obj("GameCamera");
		// The MainCamera tag makes this camera the one Camera.main returns.
		cam.tag = "MainCamera";
		// The camera is turned 50 degrees about the x axis, so it looks down on the course.
		cam.transform.rotation = Quaternion.Euler(50, 0, 0);
		cam.AddComponent<Camera>();
		cam.AddComponent<Follow>();
		cam.AddComponent<Seethrough>();
		cam.AddComponent<GameCamera>();

		// The input canvas is centred at full screen size, like the start scene's canvas, but has
		// no GraphicRaycaster.
		GameObject canvas = UI("InputCanvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
		canvas.AddComponent<Canvas>();
		TempleRollInput input = canvas.AddComponent<TempleRollInput>();
		input.minForce = 0.2f;
		input.maxForce = 2f;
		input.forceMultiplier = 3f;
		input.cancelThreshold = 0.5f;
		input.defaultSpeed = 0.3f;
		input.pinchSpeed = 0.3f;
		input.maxPinchZoom = 12;
		input.zoomCurve = AnimationCurve.Linear(0, 0, 1, 1);
		input.pinchCurve = AnimationCurve.Linear(0, 0, 1, 1);
		input.arrowScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
		input.touchImage = Picture(canvas.transform, "Touch");
		// The touch image starts hidden.
		input.touchImage.gameObject.SetActive(false);
		input.arrowPrefab = Host.Prefab("Arrow", p =>
		{
			ArrowElement e = p.AddComponent<ArrowElement>();
			e.renderer = Shape("Arrow", p.transform, Mesh.CreateQuad(), Vector3.zero, Vector3.one).GetComponent<Renderer>();
			e.outlineRenderer = Shape("Outline", p.transform, Mesh.CreateQuad(), Vector3.zero, Vector3.one).GetComponent<Renderer>();
		});

		// The ball is a cube shape scaled to 0.2 and raised to y = 0.1. It collides through the
		// SphereCollider added below.
		GameObject ball = Shape("Ball", null, Mesh.CreateCube(), new Vector3(0, 0.1f, 0), Vector3.one * 0.2f);
		ball.layer = LayerMask.NameToLayer("Player");
		Player player = ball.AddComponent<Player>();
		player.rb = ball.AddComponent<Rigidbody>();
		// With gravity off and a drag of 2, the ball moves only when pushed and slows down by
		// itself.
		player.rb.useGravity = false;
		player.rb.drag = 2f;
		ball.AddComponent<SphereCollider>();
		player.arrow = Shape("Arrow", ball.transform, Mesh.CreateQuad(), Vector3.zero, Vector3.one);
		player.arrowRenderer = player.arrow.GetComponent<Renderer>();
		// The aiming arrow starts hidden under the ball.
		player.arrow.SetActive(false);
	}

	// The levels: a hole and gems; the second also holds one of each level component.
	static void Level(int index)
	{
		GameObject root = Obj(Levels[index]);
		LevelDetails details = root.AddComponent<LevelDetails>();
		details.levelName = Levels[index];
		// Level1 allows 3 moves and Level2 allows 5.
		details.numMoves = index == 0 ? 3 : 5;
		BoxCollider area = root.AddComponent<BoxCollider>();
		area.isTrigger = true;
		area.center = new Vector3(0, -1, 4);
		// The trigger box is centred at (0, -1, 4) with size (12, 0.5, 14). It spans x from -6 to
		// 6, y from -1.25 to -0.75 and z from -3 to 11 in the level's local space.
		area.size = new Vector3(12, 0.5f, 14);

		GameObject hole = Shape("Hole", root.transform, Mesh.CreateCube(), new Vector3(0, 0, 2.5f), new Vector3(0.4f, 0.1f, 0.4f));
		hole.AddComponent<HoleTrigger>();
		hole.AddComponent<BoxCollider>().isTrigger = true;
		hole.AddComponent<MeshModifier>();
		// This adds two gems worth 1 each, at z = 1.2 and z = 1.8, both between the start and the
		// hole at z = 2.5.
		for (int i = 0; i < 2; i++)
		{
			GameObject gem = Shape("Gem" + i, root.transform, Mesh.CreateCube(), new Vector3(0, 0.1f, 1.2f + i * 0.6f), Vector3.one * 0.2f);
			gem.AddComponent<Pickup>().value = 1;
			gem.AddComponent<BoxCollider>().isTrigger = true;
		}
		// Only Level2, index 1, gets the extra components.
		if (index == 1) LevelComponents(root.transform);
	}

	/// <summary>
	/// Every component is placed at its own local position around the level root, so in Play.Show
	/// each one appears under the level's name.
	/// </summary>
	static void LevelComponents(Transform level)
	{
		GameObject bumper = Shape("Bumper", level, Mesh.CreateCube(), new Vector3(-3, 0.1f, 0), Vector3.one * 0.5f);
		bumper.AddComponent<Rigidbody>();
		bumper.AddComponent<BoxCollider>();
		bumper.AddComponent<Animator>();
		bumper.AddComponent<Bumper>().triggeredParticles = new List<ParticleSystem> { Particles("Sparks", bumper.transform) };

		GameObject cannon = Obj("Cannon", level);
		cannon.transform.localPosition = new Vector3(3, 0.1f, 0);
		cannon.AddComponent<BoxCollider>().isTrigger = true;
		cannon.AddComponent<Animator>();
		Cannon c = cannon.AddComponent<Cannon>();
		// The cannon's angle is 30, and its shot starts from the ShootPos child.
		c.angle = 30;
		c.shootPos = Obj("ShootPos", cannon.transform).transform;
		c.triggeredParticles = new List<ParticleSystem> { Particles("Smoke", cannon.transform) };

		GameObject pad = Obj("JumpPad", level);
		pad.transform.localPosition = new Vector3(-3, 0.1f, 3);
		pad.AddComponent<BoxCollider>().isTrigger = true;
		pad.AddComponent<JumpPad>();

		GameObject moving = Obj("MovingBlock", level);
		moving.transform.localPosition = new Vector3(0, 0.1f, 7);
		MovingBlock block = moving.AddComponent<MovingBlock>();
		block.block = Shape("Block", moving.transform, Mesh.CreateCube(), Vector3.zero, Vector3.one).transform;
		block.block.gameObject.AddComponent<BoxCollider>();
		block.wheels = Obj("Wheels", moving.transform).transform;

		GameObject paddle = Obj("Paddle", level);
		paddle.transform.localPosition = new Vector3(3, 0.1f, 3);
		Paddle pd = paddle.AddComponent<Paddle>();
		GameObject blade = Shape("Blade", paddle.transform, Mesh.CreateCube(), Vector3.zero, new Vector3(1, 0.2f, 0.1f));
		pd.paddleObject = blade.AddComponent<Rigidbody>();
		pd.paddleObject.useGravity = false;
		// The hinge turns about the up axis, and gravity is off on the blade, so the paddle swings
		// only in the horizontal plane.
		blade.AddComponent<HingeJoint>().axis = Vector3.up;
		blade.AddComponent<BoxCollider>();

		GameObject portal = Obj("Portal", level);
		portal.transform.localPosition = new Vector3(-3, 0.1f, 6);
		// The gateways saved in the scene, unscaled, each a trigger with a door of a quad collider on a child;
		// Portal.OnValidate finds them by name and joins them once the scene is built.
		foreach (string side in new[] { "Entry", "Exit" })
		{
			// The exit sits 6 units along x from the entry. With the portal at (-3, 0.1, 6), that
			// puts the entry at (-3, 0.1, 6) and the exit at (3, 0.1, 6) relative to the level.
			GameObject gate = Obj(side, portal.transform);
			gate.transform.localPosition = side == "Exit" ? new Vector3(6, 0, 0) : Vector3.zero;
			gate.AddComponent<BoxCollider>().isTrigger = true;
			MeshCollider door = Obj("Door", gate.transform).AddComponent<MeshCollider>();
			door.sharedMesh = Mesh.CreateQuad();
			door.isTrigger = true;
			gate.AddComponent<PortalGateway>().exitParticles = new List<ParticleSystem> { Particles("Flash", gate.transform) };
		}
		portal.AddComponent<Portal>();

		GameObject blocker = Shape("PopupBlocker", level, Mesh.CreateCube(), new Vector3(1.5f, 0.1f, 5), Vector3.one * 0.5f);
		blocker.AddComponent<BoxCollider>();
		blocker.AddComponent<PopupBlocker>().dustParticles = Particles("Dust", blocker.transform);

		GameObject wind = Obj("WindArea", level);
		wind.transform.localPosition = new Vector3(-1.5f, 0.1f, 2);
		wind.AddComponent<BoxCollider>().isTrigger = true;
		WindArea windArea = wind.AddComponent<WindArea>();
		windArea.turbineSpeedCurve = AnimationCurve.Linear(0, 0, 1, 1);
		GameObject turbine = Obj("Turbine", wind.transform);
		turbine.AddComponent<Animator>();
		Particles("Wind", turbine.transform);
		// The wind sequence first blows at an angle of 90 with force 1 on a 2-unit timer, then
		// holds at angle 0 with force 0 on a 1-unit timer. Both items drive the same turbine.
		windArea.sequence = new List<WindArea.WindSequenceItem>
		{
			new WindArea.WindSequenceItem { timer = new SYDEVEX.Timer(2, false), angle = 90, force = 1, turbine = turbine },
			new WindArea.WindSequenceItem { timer = new SYDEVEX.Timer(1, false), angle = 0, force = 0, turbine = turbine },
		};

		GameObject seesaw = Obj("Seesaw", level);
		seesaw.transform.localPosition = new Vector3(1.5f, 0.1f, 2);
		seesaw.AddComponent<Seesaw>().obj = Shape("Plank", seesaw.transform, Mesh.CreateCube(), Vector3.zero, new Vector3(1, 0.1f, 0.3f));

		GameObject wall = Shape("Wall", level, Mesh.CreateCube(), new Vector3(0, 0.5f, -1.5f), new Vector3(4, 1, 0.2f));
		wall.AddComponent<BoxCollider>();
		wall.AddComponent<SeethroughLevel>();
		GameObject seeThrough = Shape("Tree", level, Mesh.CreateCube(), new Vector3(0, 0.5f, -2.5f), new Vector3(1, 1, 0.2f));
		// The tree goes on the layer named SeeThrough. The wall in front of it carries a
		// SeethroughLevel component instead.
		seeThrough.layer = LayerMask.NameToLayer("SeeThrough");
		seeThrough.AddComponent<BoxCollider>();

		// The visual effects.
		GameObject pillar = Shape("Pillar", level, Mesh.CreateCube(), new Vector3(4, 0, 8), Vector3.one);
		// The pillar's color cycles between red and blue on "_Color" with a loop time of 2.
		pillar.tag = "PillarSprite";
		ColorAnimation colors = pillar.AddComponent<ColorAnimation>();
		colors.colors = new List<ColorAnimation.AnimatedColor>
		{
			new ColorAnimation.AnimatedColor { paramName = "_Color", loopTime = 2, cycle = new List<Color> { Color.red, Color.blue } }
		};
		ShaderParams shaderParams = pillar.AddComponent<ShaderParams>();
		shaderParams.values.Add(new ShaderParam { name = "_Tint", type = ShaderParam.ParamType.Float, floatVal = 0.5f });
		GameObject leaves = Obj("Leaves", level);
		LeafGenerator leafGenerator = leaves.AddComponent<LeafGenerator>();
		leafGenerator.supportMesh = pillar.GetComponent<MeshFilter>();
		// The leaf generator places 10 leaves, sized between 0.1 and 0.2, on the pillar's mesh
		// filter.
		leafGenerator.numberOfLeaves = 10;
		leafGenerator.leafSizeMinMax = new Vector2(0.1f, 0.2f);
		leafGenerator.leafMaterial = Mat("leaf");
		GameObject palette = Shape("Palette", level, Mesh.CreateCube(), new Vector3(-4, 0, 8), Vector3.one);
		// The palette takes one sample, at (0.25, 0.5).
		palette.AddComponent<PaletteChooser>().samples = new List<Vector2> { new Vector2(0.25f, 0.5f) };
		Shape("Cube", level, Mesh.CreateCube(), new Vector3(4.5f, -0.5f, 5), Vector3.one);
		Shape("Plane", level, Mesh.CreateQuad(), new Vector3(5, 0, 5), Vector3.one).AddComponent<PlaneAffector>();
		Particles("Fountain", level).gameObject.AddComponent<ParticleFixer>();
		// The level carries its own 200 by 200 canvas, holding one gradient image and one jumpy
		// image.
		GameObject canvas = UI("LevelCanvas", level, 0, 0, 200, 200);
		canvas.AddComponent<Canvas>();
		Image gradient = UI("Gradient", canvas.transform).AddComponent<Image>();
		gradient.gameObject.AddComponent<UIGradient>();
		UI("Jumpy", canvas.transform).AddComponent<JumpyImage>();
	}

	// HoloHop: the endless bouncing-ball mode.
	static void HoloHopScene()
	{
		GameObject cam = Obj("GameCamera");
		cam.tag = "MainCamera";
		// The camera stands 20 units back and 2 units up, looking along the course.
		cam.transform.position = new Vector3(0, 2, -20);
		Camera camera = cam.AddComponent<Camera>();
		cam.AddComponent<BackgroundFader>();

		GameObject managerObj = Obj("GameManager");
		GameManager manager = managerObj.AddComponent<GameManager>();
		manager.gameCamera = camera;
		// Four multiplier thresholds are set, each of 2.
		manager.multiplierThreshold = new[] { 2, 2, 2, 2 };
		manager.SafePlatformColor = Color.white;
		manager.PlatformColors = new List<Color> { Color.red, Color.blue, Color.green };
		// The three bonus events get empty event objects instead of being left unset.
		manager.onEnterBonusMode = new GameManager.BonusEvent();
		manager.onExitBonusMode = new GameManager.BonusEvent();
		manager.onExitBonusInstant = new GameManager.BonusEvent();

		GameObject normal = PlatformPrefab("Normal", ObstacleType.Normal);
		GameObject safe = PlatformPrefab("Safe", ObstacleType.Safe);
		GameObject spiked = PlatformPrefab("Spiked", ObstacleType.Spiked);
		// The starting config uses a spacing of 0.6 and a size of 2 with normal platforms only.
		manager.config = Config(0.6f, 2, normal);
		// Difficulty rises with the jump count. At 0 jumps, platforms are 0.5 apart and 2 to 3 in
		// size, normal only. At 10 jumps, spiked platforms join at a spacing of 0.6. At 30 jumps,
		// the spacing is 0.8 and the size is 2.5 to 3.5.
		manager.difficultyLevels = new List<DifficultyLevel>
		{
			new DifficultyLevel { config = Config(0.5f, 2, normal), jumpsNeeded = 0 },
			new DifficultyLevel { config = Config(0.6f, 2, normal, spiked), jumpsNeeded = 10 },
			new DifficultyLevel { config = Config(0.8f, 2.5f, normal, spiked), jumpsNeeded = 30 },
		};

		PoolManager pools = manager.poolManager = Obj("PoolManager").AddComponent<PoolManager>();
		// The pool lists all three platform prefabs. The safe platform appears only here, in no
		// config's weighted list.
		pools.platformPrefabs = new List<GameObject> { normal, safe, spiked };
		manager.skinManager = Obj("SkinManager").AddComponent<SkinManager>();
		manager.skinManager.availableSkins = new List<PlayerSkin> { SkinPrefab(1) };

		GameObject generator = Obj("ObstacleGenerator");
		Spline spline = Obj("Spline").AddComponent<Spline>();
		// Range(-3, 12) gives i from -3 to 8. That makes twelve spline points along x, from -15 to
		// 40, 5 units apart.
		spline.points = Enumerable.Range(-3, 12).Select(i => new Vector3(i * 5, 0, 0)).ToList();
		ObstacleGenerator obstacles = manager.platformManager = generator.AddComponent<ObstacleGenerator>();
		obstacles.path = spline;
		obstacles.gemPrefab = Host.Prefab("Gem", p =>
		{
			p.AddComponent<Pickup>();
			p.AddComponent<BoxCollider>().isTrigger = true;
		});

		GameObject ballRoot = Obj("BallRoot");
		// The player is a child of a root placed at y = 1. Its rigidbody is kinematic, so physics
		// never moves it.
		ballRoot.transform.position = new Vector3(0, 1, 0);
		GameObject ball = Obj("Player", ballRoot.transform);
		ball.layer = LayerMask.NameToLayer("Player");
		HoloHop.Player player = manager.player = ball.AddComponent<HoloHop.Player>();
		player.hitEffect = Particles("Hit", ball.transform);
		player.collectEffect = Particles("Collect", ball.transform);
		ball.AddComponent<Rigidbody>().isKinematic = true;
		ball.AddComponent<SphereCollider>();

		// The pulse quad is scaled 10 times and placed at (0, -5, 5), below the platforms.
		GameObject pulse = Shape("Pulse", null, Mesh.CreateQuad(), new Vector3(0, -5, 5), Vector3.one * 10);
		pulse.AddComponent<Pulse>().pulseCurve = AnimationCurve.Linear(0, 0, 1, 1);

		// Two score texts are built, one for normal play and one for bonus mode. Both start
		// inactive.
		manager.platformScoreText = ScoreTextObj("ScoreText");
		manager.platformScoreTextBonus = ScoreTextObj("ScoreTextBonus");
		Obj("LoadMainMenu").AddComponent<LoadMainMenu>();
	}

	/// <summary>
	/// Each call builds a new in-memory config with the same ball settings. The size range runs
	/// from the given size to one more than it, and every prefab weighs 1. For example,
	/// Config(0.6f, 2, normal, spiked) gives sizes 2 to 3 with the two prefabs equally weighted.
	/// </summary>
	static GameConfig Config(float spacing, float size, params GameObject[] prefabs)
	{
		GameConfig c = ScriptableObject.CreateInstance<GameConfig>();
		c.ballGravity = 10;
		c.ballJumpNormal = 8;
		c.ballJumpBouncy = 10;
		c.ballSize = 0.5f;
		c.platformSpacing = spacing;
		c.platformSizeMinMax = new Vector2(size, size + 1);
		c.prefabs = prefabs.Select(p => new GameConfig.WeightedPrefab { prefab = p, weight = 1 }).ToList();
		return c;
	}

	static GameObject PlatformPrefab(string name, ObstacleType type)
	{
		return Host.Prefab(name, p =>
		{
			Mesh mesh = Mesh.CreateCube();
			// Only spiked platforms get a "spikes" blend shape. At full weight it raises every
			// vertex above y = 0 by 0.5 and leaves the rest in place.
			if (type == ObstacleType.Spiked) mesh.AddBlendShapeFrame("spikes", 1, mesh.vertices.Select(v => v.y > 0 ? Vector3.up * 0.5f : Vector3.zero).ToArray(), null, null);
			GameObject body = Shape("Body", p.transform, mesh, Vector3.zero, Vector3.one);
			body.AddComponent<BoxCollider>().isTrigger = true;
			body.AddComponent<ObstacleConfig>().obstacleType = type;
			PathMesh pm = body.AddComponent<PathMesh>();
			// isBlendShape is true exactly for the spiked type, the one type whose mesh has the
			// blend shape.
			pm.isBlendShape = type == ObstacleType.Spiked;
		});
	}

	static ScoreText ScoreTextObj(string name)
	{
		GameObject go = Obj(name);
		// The score text drives its own Animator and holds one TextMesh child. The object starts
		// inactive until a script shows it.
		ScoreText s = go.AddComponent<ScoreText>();
		s.animator = go.AddComponent<Animator>();
		s.texts = new[] { Obj("Text", go.transform).AddComponent<TextMesh>() };
		go.SetActive(false);
		return s;
	}
}
