using System.Collections.Generic;
using UnityEngine;
using GameUp;

// The game's GameUp backend: the player's progress on the leaderboard, and reading leaderboards.
public class HeroicBackend : MonoBehaviour
{
	public delegate void LeaderboardAvailable(List<GameUp.Leaderboard.Entry> entries, GameUp.Rank rank, string leaderboardId);

	// Null until the player has signed in with Facebook.
	private SessionClient session;

	public string ApiKey
	{
		get { return Client.ApiKey; }
		set { Client.ApiKey = value; }
	}

	public void FBLoginSuccesfull(string token, string userId)
	{
		Client.LoginOAuthFacebook(token, userId, (SessionClient s) => {
			session = s;
			UpdateProgress();
		}, OnError);
	}

	// Posts the player's level as score to the game's leaderboard (signed-in players only).
	public void UpdateProgress()
	{
		if (session == null)
			return;

		session.UpdateLeaderboard(GlobalManager.Instance.gameManager.leaderboardId, PlayerProfile.CurrentLevel, (Rank rank) => {}, OnError);
	}

	// The entries of the given social ids (all entries when null); the rank is null until signed in.
	public void GetLeaderboard(string id, LeaderboardAvailable cb, string[] socialIds)
	{
		Client.LeaderboardAndRankCallback success = (Leaderboard leaderboard, Rank rank) => cb(leaderboard.Entries, rank, id);

		if (session != null)
			session.Leaderboard(id, socialIds, success, OnError);
		else
			Client.Leaderboard(id, socialIds, success, OnError);
	}

	void OnError(int status, string reason)
	{
		Debug.Log("GameUp error " + status + ": " + reason);
	}
}
