// Plain stand-in for the Heroic Labs GameUp game server SDK: no server, the leaderboards are held in
// memory by id. Callbacks run at once, in the SDK's style of a success and an error delegate.
using System;
using System.Collections.Generic;

namespace GameUp
{
	public class Leaderboard
	{
		public class Entry
		{
			public string Name;
			public long Score;
			public string socialId;
			// When the score was posted (UTC).
			public DateTime ScoreAt;
		}

		// Highest score first; on equal scores the earlier post first.
		public List<Entry> Entries;
	}

	// The player's place on a leaderboard.
	public class Rank
	{
	}

	// A signed-in player.
	public class SessionClient
	{
		public readonly string socialId;

		public SessionClient(string socialId)
		{
			this.socialId = socialId;
		}

		// Posts the player's score; a later post replaces the player's earlier one.
		public void UpdateLeaderboard(string leaderboardId, long score, Client.RankCallback success, Client.ErrorCallback error)
		{
			Client.PostScore(leaderboardId, socialId, null, score);
			success(new Rank());
		}

		// Reads the entries of the given social ids (all entries when null), with the player's rank.
		public void Leaderboard(string leaderboardId, string[] socialIds, Client.LeaderboardAndRankCallback success, Client.ErrorCallback error)
		{
			Client.Leaderboard(leaderboardId, socialIds, (board, rank) => success(board, new Rank()), error);
		}
	}

	public static class Client
	{
		public delegate void ErrorCallback(int status, string reason);
		public delegate void SessionCallback(SessionClient session);
		public delegate void RankCallback(Rank rank);
		public delegate void LeaderboardAndRankCallback(Leaderboard leaderboard, Rank rank);

		public static string ApiKey;

		static Dictionary<string, List<Leaderboard.Entry>> boards = new Dictionary<string, List<Leaderboard.Entry>>();

		// The server would ask Facebook whose token it is; the stand-in has no Facebook to ask, so the
		// caller names the player's social id too.
		public static void LoginOAuthFacebook(string accessToken, string socialId, SessionCallback success, ErrorCallback error)
		{
			if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(socialId))
			{
				error(401, "Facebook sign-in failed");
				return;
			}
			success(new SessionClient(socialId));
		}

		// Reads without a session: no rank (null).
		public static void Leaderboard(string leaderboardId, string[] socialIds, LeaderboardAndRankCallback success, ErrorCallback error)
		{
			Leaderboard board = new Leaderboard();
			board.Entries = Board(leaderboardId).FindAll(e => socialIds == null || Array.IndexOf(socialIds, e.socialId) >= 0);
			success(board, null);
		}

		// Stand-in only: posts a score for any player (the start example and tests post other
		// players' scores with it). A null name keeps the name of the player's earlier post.
		public static void PostScore(string leaderboardId, string socialId, string name, long score, DateTime? scoreAt = null)
		{
			List<Leaderboard.Entry> entries = Board(leaderboardId);
			Leaderboard.Entry entry = entries.Find(e => e.socialId == socialId);
			if (entry == null)
			{
				entry = new Leaderboard.Entry();
				entry.socialId = socialId;
				entries.Add(entry);
			}
			if (name != null)
				entry.Name = name;
			entry.Score = score;
			entry.ScoreAt = scoreAt ?? DateTime.UtcNow;
			entries.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : a.ScoreAt.CompareTo(b.ScoreAt));
		}

		// Stand-in only: drops every leaderboard.
		public static void Reset()
		{
			boards.Clear();
		}

		static List<Leaderboard.Entry> Board(string leaderboardId)
		{
			List<Leaderboard.Entry> entries;
			if (!boards.TryGetValue(leaderboardId, out entries))
			{
				entries = new List<Leaderboard.Entry>();
				boards[leaderboardId] = entries;
			}
			return entries;
		}
	}
}
