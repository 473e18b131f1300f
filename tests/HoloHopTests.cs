/*
 * Drives the HoloHop scene with scripted mouse, key and message commands, then checks the ball,
 * the platforms, the score, the multiplier and the HUD texts. Open puts the scene over the start
 * scene with a seeded random run, so every test built on it sees the same platforms. PlayUntil
 * stands in for a player who steers by the platforms' positions, and Fall loses the ball on
 * purpose. Bounce samples the ball's height frame by frame so two runs can be compared. Each test
 * begins with Start or Open, so no state carries over from an earlier test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

public class HoloHopTests : Game
{
	static GameManager Manager { get { return GameManager.Instance; } }
	/// <summary>
	/// Sorting by x puts the platforms in path order, so First is the nearest one ahead or behind
	/// and Last is the farthest one ahead.
	/// </summary>
	static List<ObstacleConfig> Platforms() { return UnityEngine.Object.FindObjectsOfType<ObstacleConfig>().OrderBy(c => c.transform.position.x).ToList(); }
	static Color Tint(ObstacleConfig c)
	{
		// The tint is read from the renderer's property block rather than its material, so each
		// platform's own colour is checked, not one shared by all.
		MaterialPropertyBlock b = new MaterialPropertyBlock();
		c.GetComponent<Renderer>().GetPropertyBlock(b);
		return b.GetColor("_Color");
	}

	// The HoloHop scene over the start scene, with a fixed run of random platforms.
	static void Open(int seed = 1)
	{
		Start();
		// Seeding just before the load makes the generated platform run depend only on the seed.
		Random.InitState(seed);
		Run("load HoloHop add");
	}

	// A player watching the screen: holds the mouse while the next solid platform without raised
	// spikes is still ahead of the ball, and after a fall revives on a safe platform.
	static void PlayUntil(Func<bool> done)
	{
		// The 2400-step cap ends the loop even if the condition never holds, so a broken game
		// fails the assertions that follow instead of hanging the test.
		for (int i = 0; i < 2400 && !done(); i++)
		{
			// A pause means the ball was lost: the mouse is released, S is pressed and Resume is
			// sent before steering goes on.
			if (Manager.IsPaused()) { Run("up 900 300", "key S", "send GameManager Resume"); continue; }
			// The target is the nearest platform that is not the start platform, has its collider
			// on and is either plain or has its spikes down, and is not more than 0.3 behind.
			ObstacleConfig next = Platforms().FirstOrDefault(c => c.obstacleType != ObstacleType.Safe && c.GetComponent<Collider>().enabled
				&& (c.obstacleType == ObstacleType.Normal || c.isSafe) && c.transform.position.x > -0.3f);
			// The mouse is held only while that platform is more than 0.3 ahead; within 0.3 either
			// side it is released, so the ball comes down on it.
			Run(next != null && next.transform.position.x > 0.3f ? "down 900 300" : "up 900 300");
		}
	}

	// Holds the mouse, the path running under the ball, until the ball is lost.
	static void Fall()
	{
		// At most 900 presses, ending as soon as the ball is no longer alive.
		for (int i = 0; i < 900 && Manager.player.IsAlive(); i++) Run("down 900 300");
		// Releasing afterwards leaves the mouse up for the next command.
		Run("up 900 300");
	}

	[Fact]
	public void ARunBouncesTheBallAlongThePathAsTheMouseIsHeld()
	{
		Open();
		PlayerSkin skin = Manager.player.skin;
		// A fresh ball starts with its explode factor near 1 and has settled to 0 by the check
		// after 1.3 seconds.
		Assert.InRange(skin.explodeFactor, 0.9f, 1f);
		List<ObstacleConfig> platforms = Platforms();
		ObstacleConfig safe = Assert.Single(platforms, c => c.obstacleType == ObstacleType.Safe);
		Assert.InRange(safe.transform.position.x, -1f, 1f);
		Assert.InRange(platforms.Count, 12, 20);
		Assert.Contains(platforms, c => c.obstacleType == ObstacleType.Spiked);
		Assert.Equal(Color.white, Tint(safe));
		Color red = Tint(platforms.Last());
		Assert.True(red.r > 0.9f && red.b < 0.1f);

		Run("wait 1.3");
		Assert.Equal(0f, skin.explodeFactor, 4);
		// After 1.3 seconds one bounce has counted: 10 points, shown the same in the HUD and in
		// the screen dump.
		Assert.Equal(10, Manager.Score);
		Assert.Equal("10", Get<Text>("Canvas/Flow/IngameHUD/ScoreText").text);
		Assert.StartsWith("00:01\n", Get<Text>("Canvas/Flow/IngameHUD/TimerText").text);
		Assert.Contains("ScoreText/Text \"10\"", Show());

		ParticleSystem collect = Manager.player.collectEffect;
		// The collect effect must still be playing when the loop stops, so both are asserted at
		// once.
		PlayUntil(() => Manager.ScoreMultiplier == 2 && collect.isPlaying);
		Assert.Equal(2, Manager.ScoreMultiplier);
		Assert.True(collect.isPlaying);
		// Each gem taken gives its value to the profile.
		Assert.True(PlayerProfile.GetGems() > 200);
		Assert.Equal(PlayerProfile.GetGems().ToString(), Get<TMPro.TMP_Text>("Canvas/Flow/MainMenu/Gems").text);
		// By then the run has gone far enough to raise the difficulty above 5 and move the path
		// offset below -30.
		Assert.True(Manager.currentDifficulty > 5 && Manager.Score > 100);
		Assert.True(Manager.platformManager.pathOffset < -30);
		Assert.Equal(Manager.Score.ToString(), Get<Text>("Canvas/Flow/IngameHUD/ScoreText").text);
		Color later = Tint(Platforms().Last());
		Assert.True(later.b > red.b);
	}

	// The highest the ball goes in a second and a half.
	static float Bounce()
	{
		float top = float.MinValue;
		// 90 single frames; the highest y of the ball over them is kept.
		for (int i = 0; i < 90; i++) { Run("frames 1"); top = Mathf.Max(top, Manager.player.transform.position.y); }
		return top;
	}

	[Fact]
	public void ABoosterWonOnTheWheelIsUsedUpByTheNextRun()
	{
		Start();
		// The wheel stops on BOUNCY: the ball bounces higher in the next run, then in the one after as before.
		Random.InitState(11);
		// Seed 11 makes the wheel stop on BOUNCY; the seven-second wait lets the spin finish
		// before the game starts.
		Run("click Canvas/Flow/MainMenu/HudBottom/btn_daily", "click Canvas/Flow/DailyRewardMenu/btn_spin", "wait 7",
			"send GlobalManager StartGame HoloHop", "frames 2");
		// The won booster has already been taken from the profile once the run has started.
		Assert.Empty(PlayerProfile.data.boosters);
		float bouncy = Bounce();
		Run("load HoloHop", "frames 3", "send GlobalManager StartGame HoloHop", "frames 2");
		// The second run, with no booster, must bounce at least 0.5 lower than the first.
		Assert.True(Bounce() < bouncy - 0.5f);
	}

	[Fact]
	public void ALostBallPausesOnTheExtraMovesPopupAndRevivesOnASafePlatform()
	{
		Open();
		Camera ui = Global.UICamera;
		Run("wait 1.2");
		// In tutorial mode the ball comes back at once.
		Fall();
		Run("key T", "wait 1");
		Assert.False(Manager.IsPaused());
		// A revive puts the ball back at its local origin without pausing or showing the
		// extra-moves popup.
		Assert.Equal(Vector3.zero, Manager.player.transform.localPosition);
		Assert.DoesNotContain("EgpPopup", Show());

		Run("key T", "wait 1.2");
		Fall();
		Run("wait 1.1");
		Assert.True(Manager.IsPaused());
		Assert.Equal(1f, Manager.player.skin.explodeFactor, 4);
		// While paused, the UI camera has exactly one command buffer after image effects and the
		// game camera is off; after Resume the buffer is gone again.
		Assert.Single(ui.GetCommandBuffers(CameraEvent.AfterImageEffects));
		Assert.False(Manager.gameCamera.enabled);
		Assert.Contains("Canvas/Flow/EgpPopup/btn_playon [button]", Show());
		Assert.Equal("Score: " + Manager.Score, Get<Text>("Canvas/Flow/EndMenu/ScoreText").text);
		int time = (int)Manager.timer;
		// The end timer is minutes and seconds with no padding: 75 seconds shows as "1:15" and 65
		// seconds as "1:5".
		Assert.Equal(time / 60 + ":" + time % 60, Get<Text>("Canvas/Flow/EndMenu/TimerText").text);
		// With no bounce while paused, a platform score shows for its animation's length (here two seconds).
		ScoreText shown = Manager.platformScoreText;
		Assert.False(shown.gameObject.activeSelf);
		// With the state length set to 2, the score is still visible 1.5 seconds after SetScore
		// and hidden at 2.5 seconds.
		shown.animator.stateLength = 2;
		shown.SetScore(20);
		Run("wait 1.5");
		Assert.True(shown.gameObject.activeSelf);
		Run("wait 1");
		Assert.False(shown.gameObject.activeSelf);

		Run("key S", "send GameManager Resume");
		// Two revives have been counted by now: the one in tutorial mode and this one.
		Assert.Equal(2, Manager.reviveCount);
		Assert.Contains(Platforms(), c => c.obstacleType == ObstacleType.Safe && Mathf.Abs(c.transform.position.x) < 1f);
		Assert.Empty(ui.GetCommandBuffers(CameraEvent.AfterImageEffects));
		int score = Manager.Score;
		Run("wait 1.3");
		// Within 1.3 seconds of the revive the ball has scored at least one more platform.
		Assert.True(Manager.Score >= score + 10);
		Assert.True(Manager.player.IsAlive());
	}

	[Fact]
	public void HoloHopAloneGoesToTheStartSceneAndOverItDropsItsLoader()
	{
		Open();
		// Find throws when nothing matches, so this checks that the loader object is gone once the
		// scene is added over the start scene.
		Assert.Throws<Exception>(() => Find("LoadMainMenu"));
		Find("GameCamera");

		// Without "add", loading HoloHop alone ends on the main menu, where the game camera no
		// longer shows up.
		Run("load HoloHop", "frames 2");
		string screen = Show();
		Assert.Contains("Canvas/Flow/MainMenu/HudBottom/btn_facebook [button]", screen);
		Assert.DoesNotContain("GameCamera", screen);
	}

	/// <summary>
	/// Each D press adds 10 to the difficulty: 2 presses give 20, with spacing 0.7 and largest size
	/// 3.25; 4 presses give 40, with spacing 0.8 and largest size 3.5.
	/// </summary>
	[Theory]
	[InlineData(2, 0.7f, 3.25f)]
	[InlineData(4, 0.8f, 3.5f)]
	public void DifficultyLerpsTheConfigBetweenLevels(int presses, float spacing, float maxSize)
	{
		Open();
		for (int i = 0; i < presses; i++) Run("key D");
		Assert.Equal(presses * 10, Manager.currentDifficulty);
		Assert.Equal(spacing, GameConfig.Instance.platformSpacing, 4);
		Assert.Equal(maxSize, GameConfig.Instance.platformSizeMinMax.y, 4);
	}

	[Fact]
	public void TheMultiplierCapsAtFourInBonusModeForItsTime()
	{
		Open();
		// The multiplier starts at 1, so two increases give 3 and bonus mode is not on yet.
		Run("send GameManager IncreaseMultiplier", "send GameManager IncreaseMultiplier");
		Assert.Equal(3, Manager.ScoreMultiplier);
		Assert.False(Manager.bonusMode);
		// The fourth level is the cap, and reaching it turns on bonus mode in the game manager and
		// in the platform manager.
		Run("send GameManager IncreaseMultiplier", "send GameManager IncreaseMultiplier");
		Assert.Equal(4, Manager.ScoreMultiplier);
		Assert.True(Manager.bonusMode && Manager.platformManager.bonusMode);
		Manager.IncreaseScore(ObstacleType.Spiked);
		// One spiked platform scored at multiplier 4 gives 160, shown in the bonus score text.
		Assert.Equal(160, Manager.Score);
		Assert.Contains("ScoreTextBonus/Text \"160\"", Show());

		// Bonus mode ends between 6.8 and 7.1 seconds after it began, and the multiplier drops
		// back to 1.
		Run("wait 6.8");
		Assert.True(Manager.bonusMode);
		Run("wait 0.3");
		Assert.False(Manager.bonusMode);
		Assert.Equal(1, Manager.ScoreMultiplier);
		Run("send GameManager IncreaseMultiplier", "send GameManager ResetMultiplier");
		Assert.Equal(1, Manager.ScoreMultiplier);
	}

	[Fact]
	public void PlatformsSwitchTheirColliderAndSpikesTurnDeadlyOnlyOnceRaised()
	{
		Open();
		Run("frames 1");
		List<ObstacleConfig> normal = Platforms().Where(c => c.obstacleType == ObstacleType.Normal).ToList();
		// One solid and one transparent plain platform are picked after the first frame, so their
		// states can be compared before and after a switch.
		ObstacleConfig solid = normal.First(c => c.fsm.CurrentState is PSSolid), clear = normal.First(c => c.fsm.CurrentState is PSTransparent);
		ObstacleConfig spiked = Platforms().First(c => c.obstacleType == ObstacleType.Spiked);
		Assert.False(clear.GetComponent<Collider>().enabled);
		// Switch swaps the two: the solid one loses its collider and the clear one gains it.
		Run("send ObstacleGenerator Switch");
		Assert.False(solid.GetComponent<Collider>().enabled);
		Assert.True(clear.GetComponent<Collider>().enabled);
		// Twenty frames later the switched platform still has no collider, so time alone does not
		// undo a switch.
		Run("frames 20");
		Assert.False(solid.GetComponent<Collider>().enabled);

		Assert.False(spiked.isSafe);
		// The first tick puts the spikes flat; the second starts raising them, but the platform
		// stays safe until three frames later, when the spikes are fully up with a blend weight of
		// 1.
		Run("send ObstacleGenerator OnTick");
		Assert.True(spiked.isSafe);
		Assert.IsType<PSFlat>(spiked.spikeFsm.CurrentState);
		Run("frames 3", "send ObstacleGenerator OnTick");
		Assert.True(spiked.isSafe);
		Assert.IsType<PSSpiked>(spiked.spikeFsm.CurrentState);
		Run("frames 3");
		Assert.False(spiked.isSafe);
		Assert.Equal(1f, spiked.GetComponent<PathMesh>().blendWeight);
	}
}
