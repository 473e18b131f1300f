using System;

// A Facebook friend: id, name, and the level reached (from the leaderboard).
[Serializable]
public class FriendData
{
	public string id;
	public string username;
	public int level;
}
