// Stand-in for the App42 cloud SDK (com.shephertz.app42.paas.sdk.csharp): the "server" is kept in memory.
using System;
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.session;
using com.shephertz.app42.paas.sdk.csharp.social;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception e);
	}

	public class App42Exception : Exception
	{
		public App42Exception(string message) : base(message) { }
	}

	public static class App42Log
	{
		static bool s_Debug;

		public static void SetDebug(bool debug) { s_Debug = debug; }

		internal static void Write(string message)
		{
			if (s_Debug) Debug.Log("App42: " + message);
		}
	}

	public static class App42API
	{
		/// <summary>
		/// The secret key is ignored here, while the App42 SDK uses it to sign its requests.
		/// </summary>
		public static void Initialize(string apiKey, string secretKey) => App42Log.Write("initialized for api key " + apiKey);
		public static GameService BuildGameService() => new GameService();
		public static ScoreBoardService BuildScoreBoardService() => new ScoreBoardService();
		public static ScoreService BuildScoreService() => new ScoreService();
		public static SessionService BuildSessionService() => new SessionService();
		public static SocialService BuildSocialService() => new SocialService();
		public static StorageService BuildStorageService() => new StorageService();
		public static UserService BuildUserService() => new UserService();
	}

	/// <summary>
	/// Each request answers at once through its callback: OnSuccess with the response, or OnException
	/// when offline or when the request fails (unknown board, no records, bad Facebook token...).
	/// </summary>
	public class App42Service
	{
		protected string m_AdminKey, m_FbAccessToken;

		public void SetAdminKey(string adminKey) { m_AdminKey = adminKey; }

		public void SetFbAccessToken(string fbAccessToken) { m_FbAccessToken = fbAccessToken; }

		/// <summary>
		/// The work runs and the callback fires before this returns, unlike the App42 SDK, which
		/// sends the request to its server and calls back when the answer arrives.
		/// </summary>
		protected void Answer(App42CallBack callback, string request, Func<object> work)
		{
			App42Log.Write(GetType().Name + ": " + request + (m_FbAccessToken != null ? " (with Facebook token)" : ""));
			object response;
			try
			{
				if (Application.internetReachability == NetworkReachability.NotReachable) throw new App42Exception("No internet connection");
				response = work();
			}
			catch (App42Exception e)
			{
				callback?.OnException(e);
				return;
			}
			callback?.OnSuccess(response);
		}
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.game
{
	public class ScoreService : App42Service { }
}

namespace com.shephertz.app42.paas.sdk.csharp.session
{
	public class SessionService : App42Service { }
}

namespace com.shephertz.app42.paas.sdk.csharp.user
{
	public class UserService : App42Service { }
}
