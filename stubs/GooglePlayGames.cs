// Stand-in for the Google Play Games sign-in service: one local player, scores and achievement progress kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance;

		public Dictionary<string, long> scores = new Dictionary<string, long>();
		public Dictionary<string, double> progress = new Dictionary<string, double>();
		LocalPlayer player = new LocalPlayer();

		public static PlayGamesPlatform Activate()
		{
			if(Instance == null)
				Instance = new PlayGamesPlatform();
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return player; } }

		// keeps the best score reported per board
		public void ReportScore(long score, string board, System.Action<bool> callback)
		{
			long best;
			if(!scores.TryGetValue(board, out best) || score > best)
				scores[board] = score;
			if(DebugLogEnabled)
				Debug.Log("PlayGames: score " + score + " reported to " + board);
			if(callback != null)
				callback(true);
		}

		// keeps the highest progress reported per achievement
		public void ReportProgress(string id, double value, System.Action<bool> callback)
		{
			double old;
			if(!progress.TryGetValue(id, out old) || value > old)
				progress[id] = value;
			if(DebugLogEnabled)
				Debug.Log("PlayGames: progress " + value + " reported to " + id);
			if(callback != null)
				callback(true);
		}

		/// <summary>
		/// Only logs the kept scores, where the real platform opens its leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI()
		{
			Debug.Log("Leaderboards of " + player.userName + ":");
			foreach(KeyValuePair<string, long> kv in scores)
				Debug.Log("  " + kv.Key + ": " + kv.Value);
		}
	}

	class LocalPlayer : ILocalUser
	{
		public string userName { get; private set; } = "";

		/// <summary>
		/// Sign-in succeeds at once with no account, unlike the real service, which can fail.
		/// </summary>
		public void Authenticate(System.Action<bool> callback)
		{
			userName = "Player";
			if(callback != null)
				callback(true);
		}
	}
}
