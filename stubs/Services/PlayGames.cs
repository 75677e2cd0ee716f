// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): Activate makes it
// the active social platform; sign-in succeeds; achievements and scores reported while signed in are
// kept in memory (ReportedAchievements, ReportedScores); the UIs write what they would show to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>
	/// Sign-in succeeds at once, with no account prompt.
	/// </summary>
	public class PlayGamesAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100; } }
		public DateTime lastReportedDate { get; set; }
	}

	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
		public static bool DebugLogEnabled;

		public readonly Dictionary<string, PlayGamesAchievement> ReportedAchievements = new Dictionary<string, PlayGamesAchievement>();
		public readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();	// (board, score)

		public static void Activate() { Social.Active = Instance; }

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
		public void SignOut() { authenticated = false; }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (authenticated)
			{
				PlayGamesAchievement a;
				if (!ReportedAchievements.TryGetValue(achievementID, out a))
					ReportedAchievements[achievementID] = a = new PlayGamesAchievement { id = achievementID };
				a.percentCompleted = Math.Max(a.percentCompleted, progress);
				a.lastReportedDate = DateTime.Now;
			}
			callback(authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated)
				ReportedScores.Add(new KeyValuePair<string, long>(board, score));
			callback(authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			// Only achievements reported in this run come back, where Play Games lists every
			// achievement defined for the game.
			callback(authenticated ? ReportedAchievements.Values.ToArray<IAchievement>() : new IAchievement[0]);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Play Games: achievements UI");
			foreach (var a in ReportedAchievements.Values)
				Debug.Log("  " + a.id + " " + a.percentCompleted + "%");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Play Games: leaderboards UI");
			foreach (var board in ReportedScores.GroupBy(s => s.Key))
				Debug.Log("  " + board.Key + " best " + board.Max(s => s.Value));
		}
	}
}

// Nothing here is called; the game only imports these namespaces.
namespace GooglePlayGames.BasicApi { class PlayGamesClientConfiguration { } }
namespace GooglePlayGames.BasicApi.SavedGame { interface ISavedGameClient { } }
