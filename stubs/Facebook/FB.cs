// Stand-in for the Facebook SDK (Facebook.Unity): the local player logs in; the Graph API answers about that player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		/// <summary>The local player: the OS user name, with a numeric id derived from it.</summary>
		static readonly string s_Name = Environment.UserName;
		static readonly string s_Id = "1" + s_Name.Aggregate(2166136261u, (h, c) => (h ^ c) * 16777619u).ToString("D10");

		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) => onInitComplete?.Invoke();

		/// <summary>Logs the local player in with a new token; fails offline.</summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var result = new Result();
			if (Application.internetReachability == NetworkReachability.NotReachable) result.Error = "No internet connection";
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken { TokenString = Guid.NewGuid().ToString("N"), UserId = s_Id };
				result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string> { ["access_token"] = AccessToken.CurrentAccessToken.TokenString, ["user_id"] = s_Id });
				Debug.Log("Facebook: logged in as " + s_Name);
			}
			callback?.Invoke(result);
		}

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		/// <summary>Answers "/me" or "/{player id}" with the fields asked for (id, name, picture); fails offline.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var result = new Result();
			string[] parts = query.Split('?');
			if (Application.internetReachability == NetworkReachability.NotReachable) result.Error = "No internet connection";
			else if (!IsLoggedIn) result.Error = "Not logged in";
			else if (parts[0] != "/me" && parts[0] != "/" + s_Id) result.Error = "Unsupported query: " + query;
			else
			{
				var profile = new Dictionary<string, object>
				{
					["id"] = s_Id,
					["name"] = s_Name,
					["picture"] = new Dictionary<string, object> { ["data"] = new Dictionary<string, object> { ["url"] = PictureUrl } },
				};
				string fields = parts.Length > 1 ? parts[1].Split('&').FirstOrDefault(p => p.StartsWith("fields="))?.Substring(7) : null;
				string[] asked = fields?.Split(',').Select(f => f.Split('.', '(')[0]).ToArray() ?? new[] { "id", "name" };
				result.RawResult = JsonSerializer.Serialize(profile.Where(p => asked.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value));
			}
			callback?.Invoke(result);
		}

		/// <summary>Logs the link shared on the player's feed; nothing leaves the machine.</summary>
		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null) =>
			Debug.Log("Facebook: " + (IsLoggedIn ? s_Name + " shared \"" + contentTitle + "\": " + contentDescription + " " + contentURL + " " + photoURL : "share refused, not logged in"));

		// The local player has no picture online, so no request leaves the machine.
		static string PictureUrl => string.Empty;

		/// <summary>The player that token belongs to (id, name, picture url), or null for a token not in use.</summary>
		internal static string[] Player(string token) =>
			token != null && token == AccessToken.CurrentAccessToken?.TokenString ? new[] { s_Id, s_Name, PictureUrl } : null;
	}
}
