/*
 * Checks log-in, friends on the level map, life requests, the inbox, the leaderboard, passing a
 * friend and the saved request file. Each test first builds a social graph with scripted "user",
 * "friends", "score" and "request" commands, then starts the game and clicks through the menus.
 * Until, together with Pictures, waits until profile pictures are in place before the screen is
 * read. Relaunch starts the game again on the same data path, so saved files and the other users
 * stay. RequestsTo reads back from the graph what the game has sent, and Names pulls the listed
 * names out of a screen dump.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests : Game
{
	const string Hud = "click Canvas/Flow/MainMenu/HudBottom/";
	const string Pins = Pin + "#";
	const string Board = "Canvas/Flow/LeaderBoardPopup/pop_up/pop_up/base_3/";
	const string LogIn = Hud + "btn_facebook";

	static bool Pictures(string path, int count)
	{
		// True once at least count images under the path have a sprite.
		return Find(path).GetComponentsInChildren<Image>().Count(i => i.sprite != null) >= count;
	}

	// The app requests the graph holds for a user: "FROM DATA" each.
	static List<string> RequestsTo(string id)
	{
		List<string> found = new List<string>();
		// The list is returned as soon as FB.API returns, so it holds only what the callback has
		// added by then; each entry is the sender id, a space and the request data.
		FB.API(id + "/apprequests", HttpMethod.GET, r => found.AddRange(((List<object>)r.ResultDictionary["data"]).Cast<Dictionary<string, object>>()
			.Select(e => ((Dictionary<string, object>)e["from"])["id"] + " " + e["data"])));
		return found;
	}

	static List<string> Names(string screen)
	{
		// Only lines with "/name " count, and the text from the first quote on is kept without its
		// quotes: a line ending /name "Alice" gives Alice.
		return screen.Split('\n').Where(l => l.Contains("/name ")).Select(l => l.Substring(l.IndexOf('"')).Trim('"')).ToList();
	}

	// The app started again on the same phone: its files stay, and so do the other users.
	static void Relaunch()
	{
		// The host is reset onto its own data path, so the saved files survive while everything
		// else starts over.
		Host.Reset(Host.DataPath);
		// The singleton is cleared before Start, as on a fresh launch.
		GlobalManager.Instance = null;
		Scenes.Register();
		Start();
	}

	[Fact]
	public void LogInPutsFriendsOnTheMapAndLogOutResetsTheProfile()
	{
		// Alice is the player's friend and is listed at level 1 on the "levels" board.
		Run("user 1001 Alice", "friends 1000 1001", "score levels 1001 Alice 1");
		Start();
		Run("send GlobalManager Add200gems", "send GlobalManager CheatWin", LogIn);
		// The test waits until a friend picture appears on pin 1, the pin where Alice's level 1
		// is.
		Until(() => Pictures(Pins + "1", 1));

		Assert.True(Shown("Canvas/Flow/InviteFriends"));
		Assert.False(Shown("Canvas/Flow/MainMenu/HudBottom/btn_facebook"));
		Assert.True(Shown("Canvas/Flow/MainMenu/HudBottom/btn_inbox"));
		Assert.True(Find("Canvas/Flow/SettingsMenu/btn_logout").activeSelf && Find("Canvas/Flow/SettingsMenu/btn_invite").activeSelf);
		Assert.Contains("Friend0/Picture (picture)", Show(Pins + "1"));
		Assert.DoesNotContain("Friend0", Show(Pins + "0"));
		long progress = -1;
		// After CheatWin the player's own entry on the "levels" board reads 1.
		GameUp.Client.Leaderboard("levels", new[] { "1000" }, (b, r) => progress = b.Entries.Single().Score, null);
		Assert.Equal(1, progress);

		Run("click Canvas/Flow/InviteFriends/btn_back", Hud + "btn_settings", "click Canvas/Flow/SettingsMenu/btn_logout");
		// Logging out puts the profile back to level 0 and 600 gems, shows the log-in button again
		// and takes Alice off the map.
		Assert.Equal(0, PlayerProfile.CurrentLevel);
		Assert.Equal(600, PlayerProfile.GetGems());
		Assert.True(Shown("Canvas/Flow/MainMenu/HudBottom/btn_facebook"));
		Assert.False(Find("Canvas/Flow/SettingsMenu/btn_logout").activeSelf || Find("Canvas/Flow/SettingsMenu/btn_invite").activeSelf);
		Assert.False(Find(Pins + "1/Friend0").activeSelf);
	}

	// Later log-ins: send lives on every 3rd launch, invite on every 7th (the profile is saved by each launch's gems).
	[Theory]
	[InlineData(2, null)]
	[InlineData(3, "SendLivesToMany")]
	[InlineData(7, "InviteFriends")]
	public void LaterLogInsOfferAPopupByTheLaunchCount(int launches, string popup)
	{
		Start();
		Run(LogIn, "send GlobalManager Add200gems");
		// The game has been launched once already, so launches - 1 relaunches give the launch
		// count: for 3, the first start plus 2 relaunches.
		for (int i = 1; i < launches; i++)
		{
			Relaunch();
			Run("send GlobalManager Add200gems");
		}
		Run(LogIn);
		// Only the expected popup may be shown, and with null neither of them.
		foreach (string menu in new[] { "SendLivesToMany", "InviteFriends" })
			Assert.Equal(menu == popup, Shown("Canvas/Flow/" + menu));
	}

	[Fact]
	public void SendLivesToManyGivesEachTickedFriendALife()
	{
		Run("user 1001 Alice", "user 1002 Bob", "friends 1000 1001", "friends 1000 1002");
		Start();
		Run(LogIn, "click Canvas/Flow/InviteFriends/btn_back", Hud + "btn_sendlives");
		Until(() => Pictures("Canvas/Flow/SendLivesToMany", 2));

		string popup = Show("Canvas/Flow/SendLivesToMany");
		Assert.Contains("Friend0 (picture)", popup);
		Assert.Contains("Friend0/Name \"Alice\"", popup);
		Assert.Contains("Friend1/Name \"Bob\"", popup);
		Assert.DoesNotContain("Friend2", popup);
		// Both friends start ticked; clicking Bob's toggle unticks him, so only Alice gets a life.
		Run("click Canvas/Flow/SendLivesToMany/Friend1/Toggle", "click Canvas/Flow/SendLivesToMany/btn_send");
		Assert.Equal(new[] { "1000 life" }, RequestsTo("1001"));
		Assert.Empty(RequestsTo("1002"));
	}

	[Fact]
	public void RequestsReachTheInboxAndTheLivesMenu()
	{
		// Alice and Carol ask for lives and Bob gives one; the inbox summary shows the two asks as
		// faces, with no third face.
		Run("user 1001 Alice", "user 1002 Bob", "user 1003 Carol", "friends 1000 1001", "friends 1000 1002", "friends 1000 1003",
			"request 1001 1000 ask", "request 1003 1000 ask", "request 1002 1000 life");
		Start();
		Run(LogIn, "click Canvas/Flow/InviteFriends/btn_back");
		Until(() => Pictures("Canvas/Flow/MainMenu/InboxSummary", 2));
		string summary = Show("Canvas/Flow/MainMenu/InboxSummary");
		Assert.Contains("Info \"Have asked you for lives\"", summary);
		Assert.Contains("Friend1 (picture)", summary);
		Assert.DoesNotContain("Friend2", summary);

		// Carol is unticked: only Alice is helped, and her ask leaves the inbox and the graph.
		string inbox = "Canvas/Flow/InboxMenu/";
		string rows = inbox + "pop_up/pop_up/base_3/Scroll_View/Viewport/Content/FriendRow(Clone)";
		Run(Hud + "btn_inbox");
		Until(() => Pictures(inbox + "pop_up", 2));
		// The inbox lists Alice first and Carol second, so row #1 is Carol.
		Assert.Equal(new[] { "Alice", "Carol" }, Names(Show(inbox.TrimEnd('/'))));
		Texture carol = Get<Image>(rows + "#1/Picture").sprite.texture;
		Run("click " + rows + "#1/Toggle", "click " + inbox + "btn_send");
		Assert.Equal(new[] { "1000 life" }, RequestsTo("1001"));
		Assert.Empty(RequestsTo("1003"));
		Assert.Equal(new[] { "Carol" }, Names(Show(inbox.TrimEnd('/'))));
		// Carol's row is the first now, with her picture.
		Run("frames 1");
		// After one frame the list is rebuilt, and the single row left, with no index, keeps
		// Carol's picture.
		Assert.Same(carol, Get<Image>(rows + "/Picture").sprite.texture);

		// A level played (a life used), back on the main menu the requests are read again.
		Run("click " + inbox + "btn_back", "click " + Pins + "0", "frames 5", "click Canvas/Flow/IngameHUD/TopPart/btn_pause",
			"click Canvas/Flow/PauseMenu/btn_menu", "frames 5");
		// Back on the main menu the requests are read again: Carol's ask is still there and Bob's
		// gift now shows, and the list has been saved to requests.dat.
		Assert.Equal(new[] { "Carol True", "Bob False" }, Global.requestManager.getRequests().Select(r => r.userName + " " + r.isAsk));
		Assert.True(File.Exists(Application.persistentDataPath + "/requests.dat"));
		Run(Hud + "btn_lives", "click Canvas/Flow/LivesMenu/Content/GiftRow(Clone)/btn_accept");
		// Accepting Bob's gift brings the lives to 5, and only Carol's ask is still in the graph.
		Assert.Equal(5, Lives.LifeAmount);
		Assert.Equal(new[] { "1003 ask" }, RequestsTo("1000"));

		// Four asks: three faces, and the fourth counted.
		Run("user 1005 Dan", "user 1006 Eve", "request 1001 1000 ask", "request 1005 1000 ask", "request 1006 1000 ask",
			"click Canvas/Flow/LivesMenu/btn_back", "send GlobalManager ReadRequests");
		summary = Show("Canvas/Flow/MainMenu/InboxSummary");
		Assert.Contains("Info \"And 1 others have asked you for lives\"", summary);
		Assert.Contains("Friend2", summary);
		Assert.DoesNotContain("Friend3", summary);
	}

	[Fact]
	public void PassingAFriendShowsThePopupAndShares()
	{
		// Alice is listed at level 0, so winning the first level passes her.
		Run("user 1001 Alice", "friends 1000 1001", "score levels 1001 Alice 0");
		Start();
		Run(LogIn, "click Canvas/Flow/InviteFriends/btn_back", "click " + Pins + "0", "frames 5", "send GolfyGameManager CheatWin",
			"click Canvas/Flow/IngameHUD/WinSlider/btn_continue", "frames 5");
		Until(() => Pictures("Canvas/Flow/PassedFriendPopup", 2));

		string popup = Show("Canvas/Flow/PassedFriendPopup");
		Assert.Contains("Text \"You have passed Alice!\"", popup);
		Assert.Contains("You (picture)", popup);
		Assert.Contains("Friend (picture)", popup);
		Run("click Canvas/Flow/PassedFriendPopup/btn_share");
		Assert.Equal("I just passed Alice!", SocialGraph.Shares.Single());
	}

	[Fact]
	public void LeaderboardShowsAllTimeDailyAndFriendsOnlyRows()
	{
		Run("user 1001 Alice", "user 1002 Bob", "friends 1000 1001", "score levels 1002 Bob 5");
		// Alice's score is posted 25 hours ago, so it is left out of the daily board.
		GameUp.Client.PostScore("levels", "1001", "Alice", 3, DateTime.UtcNow.AddHours(-25));
		Start();
		Run(LogIn, "click Canvas/Flow/InviteFriends/btn_back", Hud + "btn_leaderboard");
		Until(() => Pictures(Board + "Scroll_View_all_time", 3));

		string allTime = Show(Board + "Scroll_View_all_time");
		// All-time order is by score: Bob with 5, Alice with 3, then the player, each with a
		// picture.
		Assert.Equal(new[] { "Bob", "Alice", "Player" }, Names(allTime));
		Assert.Contains("score \"5\"", allTime);
		Assert.Equal(3, allTime.Split('\n').Count(l => l.EndsWith("Image (picture)")));
		Assert.DoesNotContain("btn_facebook", Show(Board.TrimEnd('/')));
		Assert.DoesNotContain("Scroll View/", Show(Board.TrimEnd('/')));

		Run("click " + Board + "tabs/tab_right");
		// The right tab is the daily board: the all-time list is emptied, and only Bob and the
		// player are left, since Alice's score is too old.
		Assert.Empty(Names(Show(Board + "Scroll_View_all_time")));
		Assert.Contains("tab_left [ ]", Show(Board + "tabs"));
		Assert.Equal(new[] { "Bob", "Player" }, Names(Show(Board + "Scroll_View")));
		Run("click " + Board + "friends_only_panel/Toggle");
		// Friends only with daily leaves only the player: Bob is not a friend and Alice's score is
		// too old.
		Assert.Equal(new[] { "Player" }, Names(Show(Board + "Scroll_View")));
		Run("click " + Board + "tabs/tab_left");
		// Going back to all-time keeps the friends-only filter, so Alice and the player are
		// listed.
		Assert.Equal(new[] { "Alice", "Player" }, Names(Show(Board + "Scroll_View_all_time")));
	}

	[Fact]
	public void PayAnswersUnpaid()
	{
		Start();
		Run("gui Product: com.x", "gui Call_Pay", "frames 1");
		Assert.Contains("gui {com.x}", Show());
		Assert.Contains("gui Cancelled Response:\\n", Show());
	}

	static Request Ask(string id, string user, bool isAsk, int hour)
	{
		// Only the hour varies between requests built here, so their times differ by whole hours.
		return new Request { id = id, userId = user, isAsk = isAsk, timeCreated = new DateTime(2020, 1, 1, hour, 0, 0, DateTimeKind.Utc) };
	}

	[Fact]
	public void RequestManagerMergesDuplicatesByTheLaterTimeAndRemovesByKind()
	{
		Start();
		RequestManager m = Global.requestManager;
		new[] { Ask("a1", "1001", true, 1), Ask("a2", "1001", true, 3), Ask("a3", "1001", true, 2), Ask("g1", "1001", false, 1),
			Ask("b1", "1002", true, 1), Ask("g2", "1002", false, 1) }.ToList().ForEach(m.AddRequest);
		// The three asks from 1001 merge into one that keeps the first id, a1, with the latest
		// hour, 3; an ask and a gift from the same user stay apart.
		Assert.Equal(new[] { "a1 3", "g1 1", "b1 1", "g2 1" }, m.getRequests().Select(r => r.id + " " + r.timeCreated.Hour));

		// Each call removes one kind for one user: 1001's ask and 1002's gift.
		m.RemoveHelpRequest("1001", true);
		m.RemoveHelpRequest("1002", false);
		Assert.Equal(new[] { "g1", "b1" }, m.getRequests().Select(r => r.id));
		m.RemoveAllGiftRequests();
		Assert.Equal(new[] { "b1" }, m.getRequests().Select(r => r.id));
	}

	[Fact]
	public void RequestFileRoundTripsAndRefusesOtherTypes()
	{
		Run("user 1004 Alice", "friends 1000 1004", "request 1004 1000 ask");
		Start();
		Run(LogIn);
		Request saved = Global.requestManager.getRequests().Single();

		// Logged out and launched again, the inbox shows the ask from the file.
		Run(Hud + "btn_settings", "click Canvas/Flow/SettingsMenu/btn_logout");
		Relaunch();
		Request read = Global.requestManager.getRequests().Single();
		// All saved fields, with the time in round-trip form, must match after a logout and a
		// relaunch.
		Assert.Equal(saved.id + saved.userId + saved.userName + saved.isAsk + saved.timeCreated.ToString("o"),
			read.id + read.userId + read.userName + read.isAsk + read.timeCreated.ToString("o"));
		Run(Hud + "btn_inbox");
		Assert.Equal(new[] { "Alice" }, Names(Show("Canvas/Flow/InboxMenu")));
		// Her picture waits for the log-in.
		Assert.False(FB.IsLoggedIn || Pictures("Canvas/Flow/InboxMenu", 1));
		Run("click Canvas/Flow/InboxMenu/btn_back", LogIn, Hud + "btn_inbox");
		Until(() => Pictures("Canvas/Flow/InboxMenu", 1));
		Assert.True(Pictures("Canvas/Flow/InboxMenu", 1));

		// A serialized list of another type is written over the request file to check that reading
		// it is refused.
		using (FileStream file = File.Create(Application.persistentDataPath + "/requests.dat"))
			new BinaryFormatter().Serialize(file, new List<Version> { new Version(1, 0) });
		Relaunch();
		// The refusal shows up as a SerializationException in the host errors; they are cleared
		// after the check, since this error is expected here.
		Assert.Contains(Host.Errors, e => e.StartsWith("System.Runtime.Serialization.SerializationException: Unexpected type in request data"));
		Host.Errors.Clear();
	}
}
