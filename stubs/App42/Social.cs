// Stand-in for App42's social service: links an App42 user to the Facebook player of a token.
using Facebook.Unity;

namespace com.shephertz.app42.paas.sdk.csharp.social
{
	public class Social
	{
		public string userName, facebookAccessToken;
		public FacebookProfile facebookProfile;

		public string GetUserName() => userName;

		public void SetFacebookProfile(FacebookProfile facebookProfile) { this.facebookProfile = facebookProfile; }

		public class FacebookProfile
		{
			public string id, name, picture;
		}
	}

	/// <summary>A token is valid while it is the Facebook stand-in's current one.</summary>
	public class SocialService : App42Service
	{
		public void LinkUserFacebookAccount(string userName, string accessToken, App42CallBack requestCallback) =>
			Answer(requestCallback, "link " + userName + " to Facebook", () =>
			{
				Valid(accessToken);
				return new Social { userName = userName, facebookAccessToken = accessToken };
			});

		public void GetFacebookProfile(string accessToken, App42CallBack requestCallback) =>
			Answer(requestCallback, "Facebook profile", () =>
			{
				string[] player = Valid(accessToken);
				return new Social { userName = player[0], facebookAccessToken = accessToken, facebookProfile = new Social.FacebookProfile { id = player[0], name = player[1], picture = player[2] } };
			});

		static string[] Valid(string accessToken) => FB.Player(accessToken) ?? throw new App42Exception("Invalid Facebook access token");
	}
}
