/*
 * Plays golf levels through the Game base. Play opens Level1, or Level2 after the win cheat; Shoot
 * turns a drag on the screen into a shot by sending down, move and up commands followed by a wait.
 * Tests then read the ball's Rigidbody, the HUD's move and gem labels, the scenes loaded and the
 * menus shown. The Level2 tests put the ball at chosen points and speeds with Place so that one
 * level component at a time acts on it. The last tests cover the drag threshold and force steps,
 * the prices of extra moves, and the map data's friend placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Golf level play: the map, a level's shots, its end, undo and boosters, Level2's components.
public class GolfTests : Game
{
	const string Hud = "Canvas/Flow/IngameHUD/";

	static Rigidbody Ball { get { return Get<Rigidbody>("Ball"); } }
	/// <summary>
	/// The remaining moves as the HUD shows them.
	/// </summary>
	static string Moves { get { return Get<TMP_Text>(Hud + "TopPart/Moves").text; } }
	/// <summary>
	/// Vector equality within a distance, 0.01 by default, for results of physics.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b, float d = 0.01f) { return (a - b).magnitude < d; }

	// Opens Level1 from the map, or Level2 once a cheat has unlocked it.
	static void Play(int level)
	{
		Start();
		// The second pin is Level2 and is addressed with #1; it is playable only after CheatWin
		// has raised the player's level.
		if (level > 0) Run("send GlobalManager CheatWin");
		Run("click " + Pin + (level > 0 ? "#1" : ""), "frames 5");
	}
	// A drag from the middle of the screen to (x, y), then the time given for the ball to roll.
	static void Shoot(int x, int y, string wait = "3") { Run("down 540 1000", "move " + x + " " + y, "up " + x + " " + y, "wait " + wait); }
	// Weak shots backwards, each left to come to rest.
	static void ShootBack(int times) { for (int i = 0; i < times; i++) Shoot(540, 1300); }
	/// <summary>
	/// Puts the ball at x, z just above the ground (y 0.1) with a horizontal velocity, so that each
	/// check starts from a known state.
	/// </summary>
	static void Place(float x, float z, float vx = 0, float vz = 0)
	{
		Ball.position = new Vector3(x, 0.1f, z);
		Ball.velocity = new Vector3(vx, 0, vz);
	}

	[Fact]
	public void MapHasAPinPerLevelPlayableUpToThePlayersLevelWithTheMarkerOnIt()
	{
		Start();
		// Pins follow the level order: the first is a button labelled Level1 and the second is
		// locked. The marker and the glow are on the player's current level.
		Assert.Contains(Pin + " [button]\n" + Pin + "/Number \"Level1\"\n" + Pin + " [locked]\n" + Pin + "/Number \"Level2\"\n", Show());
		Assert.NotNull(Find(Pin + "/MarkerPosition/Marker"));
		Assert.True(Shown(Pin + "/Glow") && Shown(Pin + "#1/Locked") && !Shown(Pin + "#1/Unlocked"));

		// After CheatWin the second pin becomes a button and takes the marker and the glow, and
		// the first pin's glow goes out.
		Run("send GlobalManager CheatWin", "frames 2");
		Assert.Contains(Pin + " [button]\n" + Pin + "/Number \"Level2\"\n", Show());
		Assert.NotNull(Find(Pin + "#1/MarkerPosition/Marker"));
		Assert.True(Shown(Pin + "#1/Glow") && !Shown(Pin + "/Glow") && Shown(Pin + "#1/Unlocked"));
	}

	[Fact]
	public void PinLoadsTheLevelWithMovesAndGemsOnTheHudButNotWithoutLives()
	{
		Start();
		// With all five lives used, the pin opens the out-of-lives menu and no game scene loads.
		for (int i = 0; i < 5; i++) Lives.UseLife();
		Run("click " + Pin, "frames 5");
		Assert.True(Shown("Canvas/Flow/OutOfLivesMenu"));
		Assert.False(SceneManager.GetSceneByName("GameScene").isLoaded);

		// With one life back, the pin loads GameScene and Level1 together; the HUD starts at 3
		// moves and 0 of 2 gems, and the life is spent.
		Lives.AddLife();
		Run("click Canvas/Flow/OutOfLivesMenu/btn_back", "click " + Pin, "frames 5");
		Assert.True(SceneManager.GetSceneByName("GameScene").isLoaded && SceneManager.GetSceneByName("Level1").isLoaded);
		Assert.Equal("3", Moves);
		Assert.Equal("0/2", Get<TMP_Text>(Hud + "TopPart/Gems").text);
		Assert.Equal(0, Lives.LifeAmount);
	}

	[Fact]
	public void DragShootsTheBallWithArrowsShownCostsAMoveAndTheCameraFollowsAndZooms()
	{
		Play(0);
		Follow follow = Get<Follow>("GameCamera");
		// The first pair of touches is 400 px apart and the second 200 px; after this pinch the
		// follow distance is above 11.
		Run("touch 340 1000 740 1000", "touch 440 1000 640 1000");
		Assert.True(follow.followDistance > 11);

		// Counts the active Arrow clones among the root objects.
		Func<int> arrows = () => Host.Roots().Count(g => g.name == "Arrow(Clone)" && g.activeSelf);
		// A 900 px drag is full force: it shows eight arrows, and on release the arrows go and the
		// ball leaves at (0.2 + 1.8·8/8)·3 = 6 along +z, spending a move (3 to 2).
		Run("down 540 1000", "move 540 100");
		Assert.Equal(8, arrows());
		Run("up 540 100");
		Assert.Equal(0, arrows());
		Assert.True(Near(new Vector3(0, 0, 6), Ball.velocity));
		Assert.Equal("2", Moves);
		Assert.Equal(1, Global.gameManager.sessionData.movesUsed);

		Run("wait 4");
		Transform cam = follow.transform;
		// After four seconds the camera looks at the ball: its position plus followDistance along
		// its forward direction lands on the ball.
		Assert.True(Near(cam.position + cam.forward * follow.followDistance, Ball.position));
	}

	[Fact]
	public void BallAtRestWithoutMovesShowsTheFailSliderThenExtraMovesEndMenuAndRetryWithALife()
	{
		Play(0);
		// Each weak backward shot spends a move without ending the level; after the second, one
		// move is left and the MovesLeft animator runs; after the third, with no moves and the
		// ball at rest, the fail slider replaces the top bar.
		ShootBack(1);
		Assert.Equal("2", Moves);
		Assert.True(Global.gameManager.IsPlaying() && !Shown(Hud + "FailSlider"));
		ShootBack(1);
		Assert.True(Get<Animator>(Hud + "MovesLeft").enabled);
		ShootBack(1);
		Assert.True(Shown(Hud + "FailSlider") && !Shown(Hud + "TopPart"));

		// Continue offers extra moves; closing that popup leads to the end menu.
		Run("click " + Hud + "FailSlider/btn_continue", "frames 2");
		Assert.True(Shown("Canvas/Flow/EgpPopup"));
		Run("click Canvas/Flow/EgpPopup/btn_close", "frames 2");
		Assert.True(Shown("Canvas/Flow/EndMenu"));

		while (Lives.LifeAmount > 0) Lives.UseLife();
		// Retry with no lives opens the out-of-lives menu; with one life back, it restarts the
		// level at three moves and spends that life.
		Run("click Canvas/Flow/EndMenu/btn_retry", "frames 2");
		Assert.True(Shown("Canvas/Flow/OutOfLivesMenu"));
		Lives.AddLife();
		Run("click Canvas/Flow/OutOfLivesMenu/btn_back", "click Canvas/Flow/EndMenu/btn_retry", "frames 2");
		Assert.True(Shown(Hud + "TopPart") && !Shown("Canvas/Flow/EndMenu"));
		Assert.Equal("3", Moves);
		Assert.Equal(0, Lives.LifeAmount);
		Assert.True(Global.gameManager.IsPlaying());
	}

	[Fact]
	public void BallInTheHoleWinsGemsALifeTheNextLevelAndPostsTheProgress()
	{
		Start();
		Run("click Canvas/Flow/MainMenu/HudBottom/btn_facebook", "click Canvas/Flow/InviteFriends/btn_back", "click " + Pin, "frames 5");
		// A full-strength straight drag sinks the ball: the win slider shows 2 of 2 gems, and the
		// life spent to start is still missing.
		Shoot(540, 100);
		Assert.True(Shown(Hud + "WinSlider") && !Shown(Hud + "TopPart"));
		Assert.Equal("2/2", Get<TMP_Text>(Hud + "WinSlider/Gems").text);
		Assert.Equal(4, Lives.LifeAmount);

		// Continue gives the life back (5), adds the two gems (200 to 202), moves the marker to
		// the second pin, which now reads Level2, and unloads GameScene.
		Run("click " + Hud + "WinSlider/btn_continue", "frames 3");
		Assert.Equal(5, Lives.LifeAmount);
		Assert.Equal(202, PlayerProfile.GetGems());
		Assert.Contains("Canvas/Flow/MainMenu/Gems \"202\"\n", Show());
		Assert.Contains(Pin + " [button]\n" + Pin + "/Number \"Level2\"\n", Show());
		Assert.NotNull(Find(Pin + "#1/MarkerPosition/Marker"));
		Assert.False(SceneManager.GetSceneByName("GameScene").isLoaded);
		// Starts at -1 so the assert also shows the callback ran; the level progress is posted as
		// a score of 1 under id 1000.
		long score = -1;
		GameUp.Client.Leaderboard("levels", new[] { "1000" }, (board, rank) => score = board.Entries[0].Score, null);
		Assert.Equal(1, score);
		// Level2 replaces Level1 and starts with five moves.
		Run("click " + Pin + "#1", "frames 5");
		Assert.True(SceneManager.GetSceneByName("Level2").isLoaded && !SceneManager.GetSceneByName("Level1").isLoaded);
		Assert.Equal("5", Moves);
	}

	[Fact]
	public void GemsTakenByTheBallAreCountedOnTheHud()
	{
		Play(0);
		// A shorter drag picks up the first gem (1 of 2, Gem0 hidden); the following full drag
		// takes the second gem and reaches the hole.
		Shoot(540, 600);
		Assert.Equal("1/2", Get<TMP_Text>(Hud + "TopPart/Gems").text);
		Assert.False(Find("Level1/Gem0").activeSelf);
		Assert.True(Find("Level1/Gem1").activeSelf);
		Shoot(540, 100);
		Assert.Equal("2/2", Get<TMP_Text>(Hud + "WinSlider/Gems").text);
	}

	[Fact]
	public void UndoRestartAndBoosters()
	{
		Play(1);
		Transform plank = Find("Level2/Seesaw/Plank").transform;
		// Half a second into a sideways shot, the plank is tilted by hand. Undo puts the ball back
		// at the start at rest and the plank back to identity, but the move stays spent (5 to 4).
		Shoot(840, 1000, "0.5");
		plank.localRotation = Quaternion.Euler(0, 0, 10);
		Run("click " + Hud + "TopPart/btn_undo", "frames 2");
		Assert.True(Near(new Vector3(0, 0.1f, 0), Ball.position) && Ball.velocity == Vector3.zero);
		Assert.Equal(Quaternion.identity, plank.localRotation);
		Assert.Equal("4", Moves);

		Shoot(840, 1000, "0.5");
		// The restart button puts the ball back; the RestartLevel message also resets the plank
		// and the moves to five, and the lives read 3 after the level start and the restart.
		Run("click " + Hud + "TopPart/btn_restart", "frames 2");
		Assert.True(Near(new Vector3(0, 0.1f, 0), Ball.position));
		plank.localRotation = Quaternion.Euler(0, 0, 10);
		Run("send GolfyGameManager RestartLevel", "frames 2");
		Assert.Equal(Quaternion.identity, plank.localRotation);
		Assert.Equal("5", Moves);
		Assert.Equal(3, Lives.LifeAmount);

		// The hole booster makes the hole's mesh 1.5 by 1.5 wide; the moves booster adds three (5
		// to 8) and closes the menu, and the two boosters together take 50 gems (200 to 150).
		Run("click " + Hud + "TopPart/btn_booster", "click Canvas/Flow/BoosterMenu/btn_hole", "frames 2");
		Assert.Equal(new Vector3(1.5f, 1, 1.5f), Get<MeshFilter>("Level2/Hole").sharedMesh.bounds.size);
		Run("click Canvas/Flow/BoosterMenu/btn_moves", "frames 2");
		Assert.Equal("8", Moves);
		Assert.Equal(150, PlayerProfile.GetGems());
		Assert.False(Shown("Canvas/Flow/BoosterMenu"));

		// Key O undoes too, in Level1, which has no seesaw.
		Run("click " + Hud + "TopPart/btn_pause", "click Canvas/Flow/PauseMenu/btn_menu", "frames 5", "click " + Pin, "frames 5");
		Shoot(840, 1000, "0.5");
		Run("key O");
		Assert.True(Near(new Vector3(0, 0.1f, 0), Ball.position));
	}

	[Fact]
	public void Level2ComponentsMoveTheBall()
	{
		Play(1);
		// The wind blows along +x for its first two seconds, each physics step: at 30 frames a second as
		// at 60, in 0.3 s it takes the ball (drag 2) to about 0.21 m/s.
		Host.deltaTime = 1f / 30f;
		Place(-1.5f, 2);
		Run("wait 0.3");
		Host.deltaTime = 1f / 60f;
		Assert.InRange(Ball.velocity.x, 0.19f, 0.23f);
		// The blocker stands for 1.5 s, then sinks for 1.5 s.
		Transform blocker = Find("Level2/PopupBlocker").transform;
		// Sent along +x at 6 from x 0.5, the ball is held short of 1.16 while the blocker stands;
		// once the blocker has sunk below -0.3, the same shot gets past 1.8.
		Place(0.5f, 5, 6);
		Run("wait 0.5");
		Assert.True(Ball.position.x < 1.16f);
		Run("wait 1.2");
		Assert.True(blocker.position.y < -0.3f);
		Place(0.5f, 5, 6);
		Run("wait 0.5");
		Assert.True(Ball.position.x > 1.8f);

		// Rolling towards -x into the bumper, the ball comes back with a positive x speed and the
		// sparks play.
		Place(-1.5f, 0, -4);
		Run("wait 0.5");
		Assert.True(Ball.velocity.x > 0 && Get<ParticleSystem>("Level2/Bumper/Sparks").isPlaying);
		// Rolling at 4 along +x into the cannon, the ball is held kinematic at ShootPos; half a
		// second later it is fired up and towards -z.
		Place(1.5f, 0, 4);
		Run("wait 0.5");
		Assert.True(Ball.isKinematic && Near(Find("Level2/Cannon/ShootPos").transform.position, Ball.position));
		Run("wait 0.5");
		Assert.True(!Ball.isKinematic && Ball.velocity.y > 0 && Ball.velocity.z < 0);
		// The jump pad throws up what is on it once a second.
		Place(-3, 3);
		Run("wait 1.5");
		Assert.True(Ball.position.y > 0.2f);
		// Moving along +z into the portal entry at x -3, the ball is hidden; a second later it is
		// out past x 2.9, still moving along +z, and the exit's flash plays.
		Place(-3, 5.5f, 0, 2);
		Run("wait 0.3");
		Assert.False(Ball.gameObject.activeSelf);
		Run("wait 1");
		Assert.True(Ball.gameObject.activeSelf && Ball.position.x > 2.9f && Ball.velocity.z > 0);
		Assert.True(Get<ParticleSystem>("Level2/Portal/Exit/Flash").isPlaying);
		// Back into the exit, the ball comes out of the entry.
		Run("wait 1");
		Place(3, 5.5f, 0, 2);
		Run("wait 1.3");
		Assert.True(Ball.position.x < -2.9f && Ball.velocity.z > 0);

		Transform block = Find("Level2/MovingBlock").transform, blade = Find("Level2/Paddle/Blade").transform;
		float x = block.position.x, angle = blade.localEulerAngles.y;
		Run("wait 0.5");
		// In half a second the block slides more than 0.5 and stays within x from -2.5 to 2.5; the
		// blade turns 30 degrees, which is 60 degrees a second.
		Assert.True(Mathf.Abs(block.position.x - x) > 0.5f && Mathf.Abs(block.position.x) <= 2.5f);
		Assert.Equal(30, Mathf.DeltaAngle(angle, blade.localEulerAngles.y), 0);
		// The block and the paddle's blade stop a ball that runs into them.
		Place(block.position.x, 6.2f, 0, 6);
		Run("wait 0.2");
		Assert.True(Ball.position.z < 6.5f && Ball.velocity.z == 0);
		Place(3, 2, 0, 4);
		Run("wait 0.3");
		Assert.True(Ball.position.z < 2.7f);
		// A paddle set not to turn is held fixed.
		Paddle still = new GameObject("Still", typeof(Rigidbody), typeof(HingeJoint)).AddComponent<Paddle>();
		still.rotating = false;
		still.paddleObject = still.GetComponent<Rigidbody>();
		Run("frames 1");
		Assert.True(still.paddleObject.isKinematic);
	}

	// Between the camera and the ball a see-through object turns transparent, a level wall fades.
	[Fact]
	public void ObjectsBetweenTheCameraAndTheBallTurnSeeThrough()
	{
		Play(1);
		// The camera's flight over the level to the ball takes four seconds.
		Run("wait 4");
		Renderer tree = Get<Renderer>("Level2/Tree"), wall = Get<Renderer>("Level2/Wall");
		// At z -2 the tree lies between the camera and the ball, so its material goes to the
		// transparent queue 3000. At z -1 the tree is back at 2000 and the wall fades to opacity
		// 0.2 in queue 3000; at z 1 the wall has its own material again, in queue 2000.
		Place(0, -2);
		Run("frames 2");
		Assert.Equal(3000, tree.sharedMaterial.renderQueue);
		Place(0, -1);
		Run("wait 0.6");
		Assert.Equal(2000, tree.sharedMaterial.renderQueue);
		Assert.Equal(3000, wall.sharedMaterial.renderQueue);
		Assert.Equal(0.2f, wall.sharedMaterial.GetFloat("_Opacity"), 3);
		Place(0, 1);
		Run("wait 0.6");
		Assert.True(wall.sharedMaterial.name == "Wall" && wall.sharedMaterial.renderQueue == 2000);
	}

	[Fact]
	public void Level2EffectsTintGrowDentAndShade()
	{
		Play(1);
		MaterialPropertyBlock block1 = new MaterialPropertyBlock(), block2 = new MaterialPropertyBlock();
		Renderer pillar = Get<Renderer>("Level2/Pillar");
		// Two reads of the pillar's property block half a second apart: the colour has changed and
		// _Tint is 0.5.
		pillar.GetPropertyBlock(block1);
		Run("wait 0.5");
		pillar.GetPropertyBlock(block2);
		Assert.NotEqual(block1.GetColor("_Color"), block2.GetColor("_Color"));
		Assert.Equal(0.5f, block2.GetFloat("_Tint"));
		Mesh leaves = Get<MeshFilter>("Level2/Leaves").sharedMesh;
		// The leaves mesh has 40 vertices with the leaf material; every vertex of the palette mesh
		// maps to uv (0.25, 0.5).
		Assert.True(leaves.vertexCount == 40 && Get<Renderer>("Level2/Leaves").sharedMaterial.name == "leaf");
		Assert.All(Get<MeshFilter>("Level2/Palette").sharedMesh.uv, uv => Assert.Equal(new Vector2(0.25f, 0.5f), uv));
		Run("frames 2");
		// After two frames the plane's (-0.5, -0.5) corner is the only vertex pushed below z 0.
		Assert.All(Get<MeshFilter>("Level2/Plane").sharedMesh.vertices, v => Assert.Equal(v.x == -0.5f && v.y == -0.5f, v.z < 0));
		Run("send Level2/Fountain StartParticles");
		Assert.True(Get<ParticleSystem>("Level2/Fountain").isPlaying);
		Run("send Level2/Fountain StopParticles");
		Assert.False(Get<ParticleSystem>("Level2/Fountain").isPlaying);
		List<UIVertex> gradient = Get<Image>("Level2/LevelCanvas/Gradient").lastVertices;
		// The gradient's upper vertices are white and its lower ones black; Jumpy's two triangles
		// carry uv1 corners from -1 to 1.
		Assert.All(gradient, v => Assert.Equal(v.position.y > 0 ? Color.white : Color.black, (Color)v.color));
		Assert.Equal(new[] { new Vector2(-1, 1), new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) },
			Get<Image>("Level2/LevelCanvas/Jumpy").lastVertices.Select(v => v.uv1));
	}

	[Theory]
	[InlineData(950, 0)]      // within the cancel threshold (half an inch, 80 px)
	[InlineData(850, 0)]      // past it, but short of the first force step
	[InlineData(700, 1.95f)]  // the third of eight steps: (0.2 + 1.8 * 2/8) * 3
	public void DragsShootOnlyPastTheThresholdAndTheFirstStepWithASteppedForce(int y, float speed)
	{
		Play(0);
		// Straight-up drags of 50, 150 and 300 px; only the longest shoots and spends a move.
		Run("down 540 1000", "move 540 " + y, "up 540 " + y);
		Assert.Equal(speed, Ball.velocity.magnitude, 3);
		Assert.Equal(speed == 0 ? "3" : "2", Moves);
	}

	[Theory]
	[InlineData("PlayOn", 0, 200, 200, "3", false)]    // free below economy.freeUpTo
	[InlineData("PlayOn", 1, 200, 100, "3", false)]    // for egpPrice gems
	[InlineData("PlayOn", 1, 99, 99, "0", true)]       // else the shop
	[InlineData("Buy3Moves", 0, 200, 200, "6", false)]
	[InlineData("Buy3Moves", 1, 49, 49, "5", true)]
	public void ExtraMovesAreFreeOnEarlyLevelsThenCostGemsElseOpenTheShop(string buy, int level, int gems, int gemsLeft, string moves, bool shop)
	{
		Play(level);
		// Spends gems down to the balance under test: 200 - gems.
		PlayerProfile.UseGems(200 - gems);
		if (buy == "PlayOn")
		{
			// Three shots use up Level1's moves and five Level2's, so the fail slider and its
			// continue button appear.
			ShootBack(level == 0 ? 3 : 5);
			Run("click " + Hud + "FailSlider/btn_continue", "click Canvas/Flow/EgpPopup/btn_playon", "frames 2");
		}
		else Run("click " + Hud + "TopPart/btn_booster", "click Canvas/Flow/BoosterMenu/btn_moves", "frames 2");
		// PlayOn gives three moves, or none when it opens the shop; Buy3Moves adds three to
		// Level1's three (6), while on Level2 it opens the shop and leaves the five moves as they
		// are.
		Assert.Equal(gemsLeft, PlayerProfile.GetGems());
		Assert.Equal(moves, Moves);
		Assert.Equal(shop, Shown("Canvas/Flow/ShopMenu"));
		// Play continues except when PlayOn sends the player to the shop; Buy3Moves keeps play
		// going either way.
		Assert.Equal(buy == "Buy3Moves" || !shop, Global.gameManager.IsPlaying());
	}

	[Fact]
	public void MapDataPutsFriendsOnTheirLevelsKeepsThemOnNoNewsAndUnlocksLevels()
	{
		// Three levels, numbered 0 to 2, with empty friend lists.
		GolfyMapData map = new GolfyMapData { levelList = Enumerable.Range(0, 3).Select(i => new GolfyLevelData { levelNum = i, friendsOnLevel = new List<FriendData>() }).ToList() };
		// A level past either end of the map: the friend stands on its first or last level.
		map.Update(new List<FriendData> { new FriendData { id = "2", level = -1 }, new FriendData { id = "3", level = 9 } });
		// An Update with null keeps the friends placed before: one on the first level, none on the
		// middle one, one on the last.
		map.Update(null);
		Assert.Equal(new[] { 1, 0, 1 }, map.levelList.Select(l => l.friendsOnLevel.Count));
		// UnlockUpTo(1) leaves levels 0 and 1 unlocked and level 2 locked.
		map.UnlockUpTo(1);
		Assert.Equal(new[] { false, false, true }, map.levelList.Select(l => l.locked));
	}
}
