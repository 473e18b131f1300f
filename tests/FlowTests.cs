/*
 * Plays the game through the Game base: each test loads the start scene with Start, then sends Run
 * text commands (clicks on hierarchy paths, keys, frames, waits, app pause) and checks the menus
 * shown, profile values and lives. The tests after the Rules marker call game classes directly
 * instead: menu stack, profile, life regeneration, state machine, timer, weighted random, Lab
 * colour blend and object pool. xUnit makes a new instance for each test, so Game's constructor
 * gives each one a fresh data folder and cleared notifications, and Dispose fails the test if the
 * host logged any errors.
 */
using System;
using System.Linq;
using System.Threading;
using Assets.SimpleAndroidNotifications;
using Timer = SYDEVEX.Timer;
using SYDEVEX.FiniteStateMachine;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// The game flow: lives, pause and back button, settings, gems, moves, menus and the daily spinner.
public class FlowTests : Game
{
	/// <summary>
	/// Prefixes that a button name completes, so Bottom + "lives" clicks btn_lives in the main
	/// menu's bottom bar.
	/// </summary>
	const string Bottom = "click Canvas/Flow/MainMenu/HudBottom/btn_";
	const string Settings = "click Canvas/Flow/SettingsMenu/btn_";

	/// <summary>
	/// Clicks the first map pin, which opens Level1 and spends a life; the five frames let the
	/// level load before anything reads its HUD.
	/// </summary>
	static void PlayLevel() { Run("click " + Pin, "frames 5"); }
	/// <summary>
	/// Leaves a level through pause and then menu; the frames let the map come back before the next
	/// click.
	/// </summary>
	static void BackToMap() { Run("click Canvas/Flow/IngameHUD/TopPart/btn_pause", "click Canvas/Flow/PauseMenu/btn_menu", "frames 5"); }

	[Fact]
	public void LivesAreSpentBoughtAndGiven()
	{
		Start();
		PlayLevel();
		// Lives start at five, so one level started leaves four.
		Assert.Equal(4, Lives.LifeAmount);
		BackToMap();
		// Four more starts spend the four lives that remain.
		for (int i = 0; i < 4; i++) { PlayLevel(); BackToMap(); }
		Assert.Equal(0, Lives.LifeAmount);
		// With no lives, buying refills to five and takes all of the 200 starting gems, closing
		// the out-of-lives menu.
		Run(Bottom + "lives", "click Canvas/Flow/OutOfLivesMenu/btn_buy");
		Assert.Equal(5, Lives.LifeAmount);
		Assert.Equal(0, PlayerProfile.GetGems());
		Assert.False(Shown("Canvas/Flow/OutOfLivesMenu"));
		Lives.UseLife();
		// Buying again with no gems opens the shop in place of the main menu, and lives stay at
		// four.
		Run(Bottom + "lives", "click Canvas/Flow/OutOfLivesMenu/btn_buy");
		Assert.True(Shown("Canvas/Flow/ShopMenu"));
		Assert.False(Shown("Canvas/Flow/MainMenu"));
		Assert.Equal(4, Lives.LifeAmount);

		// Back on the map, the commands set up a social user and two requests from 1000, a life
		// and an ask; the asserts below find exactly one life gift.
		Run("click Canvas/Flow/ShopMenu/btn_back", "user 2 Ann", "friends 1000 2", "request 2 1000 life", "request 2 1000 ask");
		// The invite screen is opened for three frames and closed before the lives menu opens; the
		// lives menu then lists the gift with an accept button.
		Run(Bottom + "facebook", "frames 3", "click Canvas/Flow/InviteFriends/btn_back", Bottom + "lives");
		Assert.Single(Global.facebookClient.lifeGifts);
		Assert.Contains("LivesMenu/Content/GiftRow(Clone)/btn_accept", Show("Canvas/Flow/LivesMenu"));
		// Accepting takes lives from four to five and removes both the row and the pending gift.
		Run("click Canvas/Flow/LivesMenu/Content/GiftRow(Clone)/btn_accept");
		Assert.Equal(5, Lives.LifeAmount);
		Assert.DoesNotContain("GiftRow", Show("Canvas/Flow/LivesMenu"));
		Assert.Empty(Global.facebookClient.lifeGifts);
	}

	[Fact]
	public void LivesComeBackOnTimeAndSurviveARestart()
	{
		Start();
		// At one second per life, two used lives are 2 s from full; the range down to 1.9 allows
		// for time already passed.
		Lives.regenerationTime = 1f;
		Lives.UseLife();
		Lives.UseLife();
		Assert.InRange(Lives.getSecondsTillFullLives(), 1.9f, 2f);
		// After 1.3 s and one frame, one life is back (four) and less than 0.7 s remains for the
		// other.
		Thread.Sleep(1300);
		Run("frames 1");
		Assert.Equal(4, Lives.LifeAmount);
		Assert.InRange(Lives.getSecondsTillFullLives(), 0f, 0.7f);
		// The reload keeps four lives, but the countdown reads 1790 to 1800 s: the newly loaded
		// scene uses its own regeneration time, not the 1 s set above.
		Run("load startScene", "frames 2");
		Assert.Equal(4, Lives.LifeAmount);
		Assert.InRange(Lives.getSecondsTillFullLives(), 1790f, 1800f);
	}

	[Fact]
	public void BackButtonPauseAndAppPauseNotifications()
	{
		Start();
		// Escape closes the settings overlay back to the main menu.
		Run(Bottom + "settings", "key Escape");
		Assert.False(Shown("Canvas/Flow/SettingsMenu"));
		Assert.True(Shown("Canvas/Flow/MainMenu"));
		PlayLevel();
		// In a level, the first Escape pauses (pause menu shown, HUD hidden, status PAUSE); the
		// second resumes play.
		Run("key Escape");
		Assert.True(Shown("Canvas/Flow/PauseMenu"));
		Assert.False(Shown("Canvas/Flow/IngameHUD"));
		Assert.Equal(GolfyGameManager.Status.PAUSE, Global.gameManager.currentStatus);
		Run("key Escape");
		Assert.True(Shown("Canvas/Flow/IngameHUD/TopPart"));
		Assert.Equal(GolfyGameManager.Status.PLAYING, Global.gameManager.currentStatus);

		// The app going to the background schedules a 48-hour reminder and a lives-full notice;
		// the level start left four lives, so that notice is about 1800 s away. Resuming cancels
		// both.
		Run("pause");
		Assert.Equal(new[] { "Come back and play!", "Your lives are full!" }, NotificationManager.Scheduled.Select(n => n.Message));
		Assert.Equal(48, NotificationManager.Scheduled[0].Delay.TotalHours);
		Assert.InRange(NotificationManager.Scheduled[1].Delay.TotalSeconds, 1790, 1800);
		Run("resume");
		Assert.Empty(NotificationManager.Scheduled);

		BackToMap();
		// On the map with no menu open, Escape asks the host to quit.
		Run("key Escape");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void SoundAndMusicTogglesStopStartAndPersist()
	{
		Start();
		AudioSource music = Get<AudioSource>("GlobalManager/Music"), sound = Get<AudioSource>("GlobalManager/Sound");
		Assert.True(music.isPlaying);
		// Turning both toggles off in settings stops the music and silences sounds played later,
		// and the matching toggles in the pause menu turn off too.
		Run(Bottom + "settings", Settings + "music", Settings + "sound");
		Assert.False(music.isPlaying);
		Global.soundManager.PlaySound(Global.soundManager.gem);
		Assert.Empty(sound.played);
		foreach (string menu in new[] { "SettingsMenu", "PauseMenu" })
			foreach (string toggle in new[] { "sound", "music" })
				Assert.False(Get<CustomToggleController>("Canvas/Flow/" + menu + "/btn_" + toggle + "/Toggle").isEnabled);

		// After a reload the choices hold: music stays stopped, the saved sound flag is false, and
		// the launch count is 2.
		Run("load startScene", "frames 3");
		music = Get<AudioSource>("GlobalManager/Music");
		Assert.False(music.isPlaying);
		Assert.False(PlayerProfile.data.sound);
		Assert.Equal(2, PlayerProfile.NumLaunches);
		Assert.False(Get<CustomToggleController>("Canvas/Flow/PauseMenu/btn_music/Toggle").isEnabled);
		// Music turned on in settings restarts at once; sound turned on in the pause menu also
		// turns on the settings toggle and the saved flag, so both menus follow one setting.
		Run(Bottom + "settings", Settings + "music");
		Assert.True(music.isPlaying);
		Assert.Contains("btn_music/Toggle (on)", Show("Canvas/Flow/SettingsMenu"));
		Run(Settings + "back");
		PlayLevel();
		Run("click Canvas/Flow/IngameHUD/TopPart/btn_pause", "click Canvas/Flow/PauseMenu/btn_sound");
		Assert.Contains("btn_sound/Toggle (on)", Show("Canvas/Flow/PauseMenu"));
		Assert.True(Get<CustomToggleController>("Canvas/Flow/SettingsMenu/btn_sound/Toggle").isEnabled);
		Assert.True(PlayerProfile.data.sound);
	}

	[Fact]
	public void ResetKeepsGemsAndCheatsUnlockAndGive()
	{
		Start();
		// Both gem labels, the main menu's and the currency bar's, in Show's text form.
		Func<string> gems = () => Show("Canvas/Flow/MainMenu/Gems") + Show("Canvas/GemsPanel/Gems");
		// The gems cheat takes 200 gems to 400 and the win cheat raises the level to 1, making the
		// second pin a button; the 1.1 s wait passes before anything is read.
		Run(Bottom + "settings", Settings + "gems", Settings + "cheatwin", "wait 1.1");
		Assert.Equal(400, PlayerProfile.GetGems());
		Assert.Equal("Canvas/Flow/MainMenu/Gems \"400\"\nCanvas/GemsPanel/Gems \"400\"\n", gems());
		Assert.Equal(1, PlayerProfile.CurrentLevel);
		Assert.Contains(Pin + "#1 [button]", Show(Pin + "#1"));
		while (Lives.LifeAmount > 0) Lives.UseLife();
		// Reset, run with sound off and no lives, brings gems from 400 to 600 rather than back to
		// the start, and returns level, launch count, lives and sound to their defaults, locking
		// the second pin again.
		Run(Settings + "sound", Settings + "reset", "wait 1.1");
		Assert.Equal(600, PlayerProfile.GetGems());
		Assert.Equal("Canvas/Flow/MainMenu/Gems \"600\"\nCanvas/GemsPanel/Gems \"600\"\n", gems());
		Assert.Equal(0, PlayerProfile.CurrentLevel);
		Assert.Equal(0, PlayerProfile.NumLaunches);
		Assert.Equal(5, Lives.LifeAmount);
		Assert.Contains("btn_sound/Toggle (on)", Show("Canvas/Flow/SettingsMenu"));
		Assert.Contains("[locked]", Show(Pin + "#1"));
		// The 600 gems are still there after a reload, so reset saved them.
		Run("load startScene", "frames 2");
		Assert.Equal(600, PlayerProfile.GetGems());
	}

	[Fact]
	public void GemPacksAreUnpaidUnlessPaidOn()
	{
		Start();
		// Purchases fail by default, so the 200 pack leaves the starting 200 unchanged.
		Run(Bottom + "shop", "click Canvas/Flow/ShopMenu/btn_gems200");
		Assert.Equal(200, PlayerProfile.GetGems());
		// Only with purchasesSucceed set does the 600 pack pay out (200 to 800); Game's
		// constructor does not reset this flag, so the finally turns it off again for later tests.
		IAPButton.purchasesSucceed = true;
		try { Run("click Canvas/Flow/ShopMenu/btn_gems600"); }
		finally { IAPButton.purchasesSucceed = false; }
		Assert.Equal(800, PlayerProfile.GetGems());
		Run("click Canvas/Flow/ShopMenu/btn_back");
		Assert.Contains("\"800\"", Show("Canvas/Flow/MainMenu/Gems"));
	}

	[Fact]
	public void RewardedAdGivesMovesOrReturnsToTheEgpPopup()
	{
		// The internet check is answered by the example's server on this machine; on an iPhone the ads
		// start with the iOS game id.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Start();
		// Runs frames until the ad service reports it is initialized, then checks the game id it
		// used.
		Until(() => Advertisement.isInitialized);
		Assert.True(Advertisement.isInitialized);
		Assert.Equal("1309222", Advertisement.gameId);

		PlayLevel();
		// Three sideways drags use Level1's three moves, each with four seconds to come to rest,
		// so the fail slider appears.
		foreach (int x in new[] { 840, 240, 840 }) Run("down 540 900", "move " + x + " 900", "up " + x + " 900", "wait 4");
		// A skipped ad keeps the popup open and gives no moves; a finished ad closes it, gives
		// three moves and resumes play.
		Run("click Canvas/Flow/IngameHUD/FailSlider/btn_continue", "ad skipped", "click Canvas/Flow/EgpPopup/btn_ad");
		Assert.True(Shown("Canvas/Flow/EgpPopup"));
		Assert.Equal(0, Global.dataStore.Moves);
		Run("ad finished", "click Canvas/Flow/EgpPopup/btn_ad");
		Assert.False(Shown("Canvas/Flow/EgpPopup"));
		Assert.Contains("Moves \"3\"", Show("Canvas/Flow/IngameHUD"));
		Assert.Equal(GolfyGameManager.Status.PLAYING, Global.gameManager.currentStatus);
	}

	[Fact]
	public void MenusPushOverReplaceAndGoBackWithTheCurrencyBar()
	{
		Start();
		// Settings opens over the main menu and keeps the currency bar; collection replaces the
		// main menu and hides the bar; back from collection restores both.
		Run(Bottom + "settings", "frames 1");
		Assert.True(Shown("Canvas/Flow/MainMenu") && Shown("Canvas/Flow/SettingsMenu") && Shown("Canvas/GemsPanel"));
		Run("click Canvas/Flow/SettingsMenu/btn_back", Bottom + "collection", "frames 1");
		Assert.False(Shown("Canvas/Flow/MainMenu"));
		Assert.False(Shown("Canvas/GemsPanel"));
		Run("click Canvas/Flow/CollectionMenu/btn_back", "frames 1");
		Assert.True(Shown("Canvas/Flow/MainMenu") && Shown("Canvas/GemsPanel"));
		Assert.False(Shown("Canvas/Flow/CollectionMenu"));
	}

	[Theory]
	[InlineData(1, 1, "Main_GemReward/Text \"50\"", 220)]
	[InlineData(0, 4, "Main_BoosterReward/Booster3", 170)]
	[InlineData(4, 5, "Main_SkinReward/Pivot/Skin2(Clone)", 170)]
	public void DailySpinnerTurnsAndGivesItsReward(int seed, int section, string shown, int gems)
	{
		Start();
		Run(Bottom + "daily");
		// A spin costs 30 gems, so the rows end at 200 - 30 = 170, or at 220 when the reward is
		// the 50 gems.
		Assert.Contains("SpinPrice \"30\"", Show("Canvas/Flow/DailyRewardMenu"));
		// The seed fixes which section the wheel stops on.
		UnityEngine.Random.InitState(seed);
		Transform wheel = Find("Canvas/Flow/DailyRewardMenu/Spinner/FakeWheel").transform;
		// At three seconds the wheel is still turning, with the spin button and the popup hidden;
		// by six it has stopped, and it does not move in the next second.
		Run("click Canvas/Flow/DailyRewardMenu/btn_spin", "wait 3");
		float half = wheel.eulerAngles.z;
		Assert.False(Shown("Canvas/Flow/DailyRewardMenu/btn_spin"));
		Assert.False(Shown("Canvas/Flow/RewardPopup"));
		Run("wait 3");
		Assert.NotEqual(half, wheel.eulerAngles.z);
		float end = wheel.eulerAngles.z;
		Run("wait 1");
		Assert.Equal(end, wheel.eulerAngles.z);
		// The wheel stops at -60 degrees times the section, so section 4 ends at -240, the same
		// angle as 120.
		Assert.Equal(0, Mathf.DeltaAngle(end, -60 * section), 2);
		// The first word of the expected text is the reward's path inside the popup.
		string path = "Canvas/Flow/RewardPopup/" + shown.Split(' ')[0];
		Assert.True(Shown(path));
		if (section == 5) Assert.Equal(0, Get<PlayerSkin>(path).explodeFactor);
		if (section == 1) Assert.Contains(shown, Show("Canvas/Flow/RewardPopup"));
		Assert.Equal(gems, PlayerProfile.GetGems());
		Assert.True(Shown("Canvas/Flow/DailyRewardMenu/btn_spin"));
	}

	[Fact]
	public void SpinWithoutGemsGoesToTheShop()
	{
		Start();
		// 20 gems is below the 30-gem price, so the spin opens the shop, takes no gems and shows
		// no reward; back from the shop returns to the spinner.
		PlayerProfile.UseGems(180);
		Run(Bottom + "daily", "click Canvas/Flow/DailyRewardMenu/btn_spin", "wait 7");
		Assert.True(Shown("Canvas/Flow/ShopMenu"));
		Assert.False(Shown("Canvas/Flow/RewardPopup"));
		Assert.Equal(20, PlayerProfile.GetGems());
		Run("click Canvas/Flow/ShopMenu/btn_back");
		Assert.True(Shown("Canvas/Flow/DailyRewardMenu/btn_spin"));
	}

	// Rules.

	[Fact]
	public void MenuStackRules()
	{
		Start();
		MenuManager m = Global._menuManager;
		Flow f = Global.gameFlow;
		// Pushing the same menu twice counts twice. Pushing with true hides every menu below and
		// the currency bar, and Pop then removes the popup without showing the settings
		// underneath.
		m.Push(f.settingsMenu);
		m.Push(f.settingsMenu);
		Assert.Equal(2, m.StackSize());
		m.Push(f.notEnoughGemsPopup, true);
		Assert.False(f.mainMenu.gameObject.activeSelf || f.settingsMenu.gameObject.activeSelf);
		Assert.False(m.IsCurrencyVisible());
		m.Pop();
		Assert.False(f.notEnoughGemsPopup.gameObject.activeSelf || f.settingsMenu.gameObject.activeSelf);
		// Two GoBacks from two entries leave one: the main menu, shown with the bar, is not
		// removed.
		m.GoBack();
		Assert.True(f.mainMenu.gameObject.activeSelf);
		Assert.True(m.IsCurrencyVisible());
		m.GoBack();
		Assert.Equal(1, m.StackSize());
		Assert.True(f.mainMenu.gameObject.activeSelf);
		m.Push(f.inviteFriends);
		// Pop(true) empties the stack from two entries to none and hides every menu, the main menu
		// included.
		m.Pop(true);
		Assert.Equal(0, m.StackSize());
		Assert.False(f.mainMenu.gameObject.activeSelf || f.inviteFriends.gameObject.activeSelf);
	}

	[Fact]
	public void ProfileSavesLoadsAndRefusesGems()
	{
		// No scene is started here: Load on the fresh data folder gives 200 gems.
		PlayerProfile.Load();
		Assert.Equal(200, PlayerProfile.GetGems());
		// UseGems refuses more than the balance and changes nothing; the exact balance succeeds
		// and leaves 0, so adding 350 gives 350.
		Assert.False(PlayerProfile.UseGems(201));
		Assert.Equal(200, PlayerProfile.GetGems());
		Assert.True(PlayerProfile.UseGems(200));
		PlayerProfile.AddGems(350);
		PlayerProfile.CurrentLevel = 3;
		PlayerProfile.data.music = false;
		PlayerProfile.Save();
		// Clearing the in-memory data before Load shows that the values come from the saved file.
		PlayerProfile.data = default(PlayerProfile.PlayerProfileData);
		PlayerProfile.Load();
		Assert.Equal(350, PlayerProfile.GetGems());
		Assert.Equal(3, PlayerProfile.CurrentLevel);
		Assert.False(PlayerProfile.data.music);
	}

	[Fact]
	public void RegenerationWaitsAfreshWhenFullAndStopsAtTheMaximum()
	{
		Start();
		Lives.regenerationTime = 0.2f;
		// While lives are full, a 0.2 s period passes without effect: after the first life is
		// used, 0.1 to 0.2 s remain, so the count starts only once a life is missing.
		Thread.Sleep(300);
		Lives.UseLife();
		Assert.Equal(4, Lives.LifeAmount);
		Assert.InRange(Lives.getSecondsTillFullLives(), 0.1f, 0.2f);
		// Two added lives stop at the maximum of five, and the countdown is then zero.
		Lives.AddLife();
		Lives.AddLife();
		Assert.Equal(5, Lives.LifeAmount);
		Assert.Equal(0f, Lives.getSecondsTillFullLives());
	}

	/// <summary>
	/// Logs each call, E for Enter, U for Update and F for FadeIn; FadeIn returns true on its
	/// fades-th call.
	/// </summary>
	class A : FSMState
	{
		public string log = "";
		public int fades = 1;
		public A(FSM f) : base(f) { }
		public override void Enter() { log += "E"; }
		public override void Update() { log += "U"; }
		public override bool FadeIn() { log += "F"; return --fades <= 0; }
	}
	/// <summary>
	/// A second state type, since states are set and requested by type.
	/// </summary>
	class B : A { public B(FSM f) : base(f) { } }

	[Fact]
	public void StateMachineEntersAtOnceOrOnTheNextUpdateAfterFading()
	{
		FSM fsm = new FSM();
		A a = new A(fsm);
		B b = new B(fsm) { fades = 2 };
		fsm.AddState(a);
		fsm.AddState(b);
		// SetState enters A at once.
		fsm.SetState(typeof(A));
		Assert.Equal("E", a.log);
		// One Update logs U in A. A requested transition leaves A current; over the next three
		// updates B logs Enter, two FadeIns (the second returns true) and then an Update, while A
		// logs nothing more.
		fsm.Update();
		fsm.RequestTransition(typeof(B));
		Assert.Same(a, fsm.CurrentState);
		for (int i = 0; i < 3; i++) fsm.Update();
		Assert.Equal("EU", a.log);
		Assert.Equal("EFFU", b.log);
		// A SetState after a request wins: B is entered again and updated, and after the Update B
		// is still current, not A.
		fsm.RequestTransition(typeof(A));
		fsm.SetState(typeof(B));
		fsm.Update();
		Assert.Same(b, fsm.CurrentState);
		Assert.Equal("EFFUEU", b.log);
	}

	[Theory]
	[InlineData(Timer.WrapMode.STOP, 1.2f, 1f, false, 1)]
	[InlineData(Timer.WrapMode.LOOP, 0.5f, 0.5f, true, 1)]
	[InlineData(Timer.WrapMode.PINGPONG, 0.5f, 0.5f, true, 1)]
	public void TimerWrapModes(Timer.WrapMode mode, float elapsed, float percentage, bool running, int finished)
	{
		// Time scale 18 turns a frame into 0.3 s of the timer's time.
		Time.timeScale = 18f;
		Host.Frame();
		Timer t = new Timer(1f, false, mode);
		int n = 0;
		t.onFinish = () => n++;
		// Before Start, Update leaves elapsed at zero.
		t.Update();
		Assert.Equal(0f, t.elapsed);
		t.Start();
		// Five updates of 0.3 s add up to 1.5 s against a 1 s duration: STOP stops at 1.2 with
		// percentage 1; LOOP and PINGPONG wrap to 0.5 and keep running. Each finishes once.
		for (int i = 0; i < 5; i++) t.Update();
		Assert.Equal(elapsed, t.elapsed, 3);
		Assert.Equal(percentage, t.percentage, 3);
		Assert.Equal(running, t.running);
		Assert.Equal(finished, n);
		if (mode != Timer.WrapMode.PINGPONG) return;
		// A sixth update takes PINGPONG to 0.8 on the way back, so percentage is 1 - 0.8 = 0.2.
		// After Start, one more update gives 1 - 0.3 = 0.7, so the backward direction carries
		// over.
		t.Update();
		Assert.Equal(0.2f, t.percentage, 3);
		t.Start();
		t.Update();
		Assert.Equal(0.7f, t.percentage, 3);
	}

	[Fact]
	public void WeightedRandomFollowsTheWeights()
	{
		// The seed makes the draws repeatable. With weights 1, 3 and 0, value 1 is expected in
		// about a quarter of 4000 draws and the zero weight never.
		UnityEngine.Random.InitState(7);
		WeightedRandom w = new WeightedRandom();
		w.AddValue(1, 1);
		w.AddValue(2, 3);
		w.AddValue(3, 0);
		int[] counts = new int[4];
		for (int i = 0; i < 4000; i++) counts[w.GetValue()]++;
		Assert.InRange(counts[1], 900, 1100);
		Assert.Equal(0, counts[3]);
		// A removed value's weight leaves the total.
		w.RemoveValue(1);
		// With value 1 removed, the only value left that has weight is 2.
		Assert.All(Enumerable.Range(0, 400).Select(i => w.GetValue()), v => Assert.Equal(2, v));
	}

	[Fact]
	public void LerpLabBlendsInLabAndClamps()
	{
		// Halfway from transparent black to white in Lab gives equal grey channels near 0.466
		// instead of the 0.5 of a plain RGB blend, while alpha blends straight to 0.5. Factors -1
		// and 2 give the red and the blue ends.
		Color mid = AdvancedColor.LerpLab(new Color(0, 0, 0, 0), Color.white, 0.5f);
		Assert.Equal(0.466f, mid.r, 2);
		Assert.Equal(mid.r, mid.b, 3);
		Assert.Equal(0.5f, mid.a, 3);
		Color red = AdvancedColor.LerpLab(Color.red, Color.blue, -1f);
		Assert.Equal(1f, red.r, 2);
		Assert.Equal(0f, red.b, 2);
		Assert.Equal(1f, AdvancedColor.LerpLab(Color.red, Color.blue, 2f).b, 2);
	}

	[Fact]
	public void ObjectPoolReusesInactiveObjectsAndGrowsOnlyIfAllowed()
	{
		// A pool of two that may not grow returns null once both objects are active, and hands an
		// object out again after it is deactivated; objects sit under a "Coin Pool" object placed
		// under the given parent.
		GameObject prefab = Host.Prefab("Coin", null);
		Transform parent = new GameObject("Parent").transform;
		ObjectPool fixedPool = new ObjectPool(prefab, 2, false, parent);
		GameObject a = fixedPool.GetObject(), b = fixedPool.GetObject();
		Assert.True(a.activeSelf && b.activeSelf && a != b);
		Assert.Null(fixedPool.GetObject());
		a.SetActive(false);
		Assert.Same(a, fixedPool.GetObject());
		Assert.Equal("Coin Pool", a.transform.parent.name);
		Assert.Same(parent, a.transform.parent.parent);
		// A growing pool of one makes a second object while the first is in use, under the same
		// pool object.
		ObjectPool growing = new ObjectPool(prefab, 1, true);
		growing.GetObject();
		GameObject grown = growing.GetObject();
		Assert.True(grown.activeSelf);
		Assert.Equal(2, grown.transform.parent.childCount);
	}
}
