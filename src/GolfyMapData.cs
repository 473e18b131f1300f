using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level map: its levels and the friends standing on them.
/// </summary>
public class GolfyMapData {

	public delegate void MapUpdate();
	public event MapUpdate MapUpdateHandler;

	public int numLevels;
	public List<GolfyLevelData> levelList;

	/// <summary>
	/// Puts the given friends on their levels, in place of the previous ones. Null keeps the friends.
	/// </summary>
	public void Update(List<FriendData> friends) {
		if(friends != null) {
			ClearLevels();
			for(int i = 0; i < friends.Count; i++) {
				int level = Mathf.Clamp(friends[i].level, 0, levelList.Count - 1);
				levelList[level].friendsOnLevel.Add(friends[i]);
			}
		}

		RaiseUpdate();
	}

	public void ClearFriends() {
		ClearLevels();
		RaiseUpdate();
	}

	/// <summary>
	/// Levels up to and including the given one become playable; the levels past it stay locked.
	/// </summary>
	public void UnlockUpTo(int level) {
		for(int i = 0; i < levelList.Count; i++) {
			levelList[i].locked = levelList[i].levelNum > level;
		}
	}

	void ClearLevels() {
		for(int i = 0; i < levelList.Count; i++) {
			levelList[i].friendsOnLevel.Clear();
		}
	}

	void RaiseUpdate() {
		if(MapUpdateHandler != null) {
			MapUpdateHandler();
		}
	}
}
