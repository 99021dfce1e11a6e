// Stand-in for I2 Localization: terms read from Assets/Localization/I2Terms.csv (Key, then one column per language).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public class LanguageSourceData
	{
		public List<string> mLanguages = new List<string>();
		public Dictionary<string, List<string>> mTerms = new Dictionary<string, List<string>>();
	}

	/// <summary>
	/// The chosen language is kept in PlayerPrefs ("I2 Language"); without one it is the system language
	/// when the file has it, else the first language. An unknown term translates to "".
	/// </summary>
	public static class LocalizationManager
	{
		const string LanguagePref = "I2 Language";

		public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();

		static LanguageSourceData Source
		{
			get
			{
				if (Sources.Count == 0) UpdateSources();
				return Sources[0];
			}
		}

		public static string CurrentLanguage
		{
			get => Match(PlayerPrefs.GetString(LanguagePref, ""), false) ?? Match(Application.systemLanguage.ToString(), true) ?? Source.mLanguages.FirstOrDefault();
			set
			{
				string language = Match(value, true);
				if (language == null || language == CurrentLanguage) return;
				PlayerPrefs.SetString(LanguagePref, language);
			}
		}

		public static List<string> GetAllLanguages(bool SkipDisabled = true) => new List<string>(Source.mLanguages);

		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true) =>
			Match(Language, AllowDiscartingRegion) != null;

		public static string GetTermTranslation(string Term)
		{
			int column = Source.mLanguages.IndexOf(CurrentLanguage);
			return Term != null && column >= 0 && Source.mTerms.TryGetValue(Term, out List<string> row) && column < row.Count ? row[column] : "";
		}

		/// <summary>(Re)reads the terms file into the single source.</summary>
		public static void UpdateSources()
		{
			var source = new LanguageSourceData();
			string path = Path.Combine(HostRuntime.AssetsDir, "Localization", "I2Terms.csv");
			if (File.Exists(path))
			{
				string[] lines = File.ReadAllLines(path);
				source.mLanguages = Cells(lines[0]).Skip(1).ToList();
				foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
				{
					List<string> cells = Cells(line);
					source.mTerms[cells[0]] = cells.Skip(1).ToList();
				}
			}
			else Debug.LogError("I2 Localization: no terms file at " + path);
			Sources.Clear();
			Sources.Add(source);
		}

		/// <summary>The language of the file with that name, or with the same name without its region "(..)".</summary>
		static string Match(string language, bool allowDiscartingRegion)
		{
			if (string.IsNullOrEmpty(language)) return null;
			string Base(string l) => l.Split('(')[0].Trim();
			return Source.mLanguages.FirstOrDefault(l => l == language)
				?? (allowDiscartingRegion ? Source.mLanguages.FirstOrDefault(l => Base(l) == Base(language)) : null);
		}

		/// <summary>The comma-separated cells of a CSV line; quoted cells may hold commas and "" for a quote.</summary>
		static List<string> Cells(string line)
		{
			var cells = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') cell.Append(line[++i]);
				else if (c == '"') quoted = !quoted;
				else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
				else cell.Append(c);
			}
			cells.Add(cell.ToString());
			return cells;
		}
	}
}
