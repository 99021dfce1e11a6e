// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: a local player, scores and achievements kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		bool completed { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public string id => "local_player";
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				Debug.Log("Social: " + id + " signed in");
				callback?.Invoke(true);
			}
		}

		sealed class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted;
			public bool completed => percentCompleted >= 100;
		}

		static readonly LocalUser s_User = new LocalUser();
		static readonly Dictionary<string, Achievement> s_Achievements = new Dictionary<string, Achievement>();
		static readonly Dictionary<string, List<long>> s_Scores = new Dictionary<string, List<long>>();

		public static ILocalUser localUser => s_User;

		public static void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(s_Achievements.Values.ToArray<IAchievement>());

		/// <summary>Fails when the player has not signed in.</summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social: achievement " + achievementID + " " + progress + "%" + (s_User.authenticated ? "" : " refused, not signed in"));
			if (s_User.authenticated)
			{
				if (!s_Achievements.TryGetValue(achievementID, out Achievement a)) s_Achievements[achievementID] = a = new Achievement { id = achievementID };
				a.percentCompleted = Math.Max(a.percentCompleted, progress);
			}
			callback?.Invoke(s_User.authenticated);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: score " + score + " to " + board + (s_User.authenticated ? "" : " refused, not signed in"));
			if (s_User.authenticated)
			{
				if (!s_Scores.TryGetValue(board, out List<long> list)) s_Scores[board] = list = new List<long>();
				list.Add(score);
			}
			callback?.Invoke(s_User.authenticated);
		}

		public static void ShowAchievementsUI() =>
			Debug.Log("Achievements: " + string.Join(", ", s_Achievements.Values.Select(a => $"{a.id} {a.percentCompleted}%")));

		public static void ShowLeaderboardUI() =>
			Debug.Log("Leaderboards: " + string.Join(", ", s_Scores.Select(b => $"{b.Key} best {b.Value.Max()}")));
	}
}
