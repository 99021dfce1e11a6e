// Stand-in for Smart Localization's LanguageManager: raises OnChangeLanguage when the game's language (I2) changes.
namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager
	{
		static LanguageManager s_Instance;

		public static LanguageManager Instance => s_Instance ??= new LanguageManager();

		public event ChangeLanguageEventHandler OnChangeLanguage;

		internal void ChangeLanguage() => OnChangeLanguage?.Invoke(this);
	}
}
