// Stand-in for Smart Localization's LanguageManager: holds its OnChangeLanguage event (the game switches languages through I2).
namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager
	{
		static LanguageManager s_Instance;

		public static LanguageManager Instance => s_Instance ??= new LanguageManager();

		public event ChangeLanguageEventHandler OnChangeLanguage;
	}
}
