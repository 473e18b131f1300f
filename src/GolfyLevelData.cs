using System.Collections.Generic;

/// <summary>
/// One level on the map. locked is true for the levels the player can't play yet.
/// </summary>
public class GolfyLevelData {
	public string levelName;
	public List<FriendData> friendsOnLevel;
	public bool locked;
	public int levelNum;
}
