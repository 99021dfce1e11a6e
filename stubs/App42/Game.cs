// Stand-in for App42's game services: games and score boards kept in memory, ranked for real.
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class Game
	{
		public IList<Score> scoreList = new List<Score>();
		internal int totalRecords;

		public IList<Score> GetScoreList() => scoreList;

		public int GetTotalRecords() => totalRecords;

		/// <summary>A new score joins the game's list.</summary>
		public class Score
		{
			public string userName, rank;
			public double value;
			public FacebookProfile facebookProfile;

			public Score(Game game) { game.scoreList.Add(this); }

			public string GetUserName() => userName;
			public void SetUserName(string userName) { this.userName = userName; }
			public double GetValue() => value;
			public void SetValue(double value) { this.value = value; }
			public string GetRank() => rank;
			public void SetRank(string rank) { this.rank = rank; }

			public class FacebookProfile
			{
				public string id, name, picture;

				public FacebookProfile(Score score) { score.facebookProfile = this; }
			}
		}
	}

	/// <summary>Creating a game is an admin request (SetAdminKey); a name can be created once.</summary>
	public class GameService : App42Service
	{
		/// <summary>
		/// Game names are kept only in memory for this run, while App42 stores created games on its
		/// server.
		/// </summary>
		internal static readonly HashSet<string> s_Games = new HashSet<string>();

		public void CreateGame(string gameName, string gameDescription, App42CallBack requestCallback) =>
			Answer(requestCallback, "create game " + gameName, () =>
			{
				if (string.IsNullOrEmpty(m_AdminKey)) throw new App42Exception("Creating a game needs the admin key");
				if (!s_Games.Add(gameName)) throw new App42Exception("Game " + gameName + " already exists");
				return new Game();
			});
	}

	/// <summary>
	/// Boards hold every saved score; a board starts with its first score. Rankings take each user's
	/// highest score, highest first (earlier first on ties), ranked from "1".
	/// </summary>
	public class ScoreBoardService : App42Service
	{
		/// <summary>
		/// Boards live only in memory for this run and are shared by every ScoreBoardService
		/// instance, whereas App42 keeps scores on its server across runs.
		/// </summary>
		static readonly Dictionary<string, List<(string user, double value)>> s_Boards = new Dictionary<string, List<(string, double)>>();

		public void SaveUserScore(string gameName, string gameUserName, double gameScore, App42CallBack requestCallback) =>
			Answer(requestCallback, $"save score {gameScore} of {gameUserName} on {gameName}", () =>
			{
				GameService.s_Games.Add(gameName);
				if (!s_Boards.TryGetValue(gameName, out var board)) s_Boards[gameName] = board = new List<(string, double)>();
				board.Add((gameUserName, gameScore));
				var game = new Game { totalRecords = board.Count };
				new Game.Score(game) { userName = gameUserName, value = gameScore };
				return game;
			});

		public void GetTopNRankers(string gameName, int max, App42CallBack requestCallback) =>
			Answer(requestCallback, $"top {max} of {gameName}", () => Ranking(gameName, u => true, max));

		/// <summary>The token's player and their friends (the stand-in player has none), with their Facebook profiles.</summary>
		public void GetTopNRankersFromFacebook(string gameName, string fbAccessToken, int max, App42CallBack requestCallback) =>
			Answer(requestCallback, $"top {max} Facebook friends of {gameName}", () =>
			{
				string[] player = FB.Player(fbAccessToken) ?? throw new App42Exception("Invalid Facebook access token");
				Game game = Ranking(gameName, u => u == player[0], max);
				foreach (Game.Score s in game.scoreList) new Game.Score.FacebookProfile(s) { id = player[0], name = player[1], picture = player[2] };
				return game;
			});

		public void GetUserRanking(string gameName, string userName, App42CallBack requestCallback) =>
			Answer(requestCallback, $"ranking of {userName} on {gameName}", () => Only(Ranking(gameName, u => true, int.MaxValue), userName));

		public void GetHighestScoreByUser(string gameName, string userName, App42CallBack requestCallback) =>
			Answer(requestCallback, $"highest score of {userName} on {gameName}", () => Only(Ranking(gameName, u => u == userName, 1), userName));

		static Game Ranking(string gameName, System.Func<string, bool> users, int max)
		{
			var game = new Game();
			var best = (s_Boards.TryGetValue(gameName, out var board) ? board : new List<(string user, double value)>())
				.Where(s => users(s.user)).GroupBy(s => s.user).Select(g => g.OrderByDescending(s => s.value).First())
				.OrderByDescending(s => s.value).ToList();
			if (best.Count == 0) throw new App42Exception("No scores found on " + gameName);
			game.totalRecords = best.Count;
			for (int i = 0; i < best.Count && i < max; i++)
				new Game.Score(game) { userName = best[i].user, value = best[i].value, rank = (i + 1).ToString() };
			return game;
		}

		static Game Only(Game ranking, string userName)
		{
			var game = new Game { totalRecords = 1 };
			Game.Score s = ranking.scoreList.FirstOrDefault(x => x.userName == userName) ?? throw new App42Exception("No scores of " + userName);
			new Game.Score(game) { userName = s.userName, value = s.value, rank = s.rank };
			return game;
		}
	}
}
