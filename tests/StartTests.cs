/*
 * Checks that a plain start reaches the main menu with the level map, counts one launch and leaves
 * sound on.
 */
using Xunit;

public class StartTests : Game
{
	[Fact]
	public void StartUpReachesTheMainMenuWithTheMap()
	{
		Start();
		string screen = Show();
		Assert.Contains("Canvas/Flow/MainMenu/HudBottom/btn_facebook [button]", screen);
		Assert.Contains("Pin(Clone)/Number \"Level1\"", screen);
		Assert.DoesNotContain("PauseMenu", screen);
		Assert.Equal(1, PlayerProfile.NumLaunches);
		Assert.True(Get<CustomToggleController>("Canvas/Flow/SettingsMenu/btn_sound/Toggle").isEnabled);
	}
}
