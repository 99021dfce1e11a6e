public class GameSettings {
	public GameSettings() {
	}
	
	public static string[] Themes = new string[]{ "metal", "paper", "wood", "fabric", "carbon", "fall", "stones", "bricks" };
	public static string DefaultTheme = "wood";

  	//packs that is locked for this game version
	public static int[] LockedPacks = new int[]{3,4,6,7,8}; //no tutorial unlock
	
  	// APP42 
	public static string App42ClientApiKey = "YOUR_APP42_API_KEY";
	public static string App42ClientSecretKey = "YOUR_APP42_SECRET_KEY";
	public static bool App42EnableDebugLog = false; //set true for test build only, because debug log affects on performance greatly
	public static string App42GameName = "default_game";
	public static string App42GameScoreDbName = "gamescoresdb";	
	public static string App42UsersCollection = "USERS_DATA";

	// Social share
	public static string FacebookGameShareURL = "https://apps.facebook.com/your_game_app/";
	public static string FacebookGameSharePicture = "https://cdn.example/share_picture.png";
  
	public static string IOS_ADMOB_TOP_BANNER = "YOUR_ADMOB_TOP_BANNER_ID";
	public static string IOS_ADMOB_BOTTOM_BANNER = "YOUR_ADMOB_BOTTOM_BANNER_ID";

	public static bool PRODUCTION_BUILD = false;

	// remote settings for metrics and other
	public static string PUSH_APP_ID = "YOUR_PUSH_APP_ID";
	public static string PUSH_APP_ID_ANDROID = "YOUR_PUSH_APP_ID_ANDROID";
}
