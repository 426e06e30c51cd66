// Stand-in for the I2 Localization plugin (I2.Loc): the terms come from src/Resources/I2Languages.csv, a Key
// column then one column per language (English, Japanese). GoogleTranslation is an outside service: a plain
// stand-in that hands the text back as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static List<string> languages;
		static Dictionary<string, string[]> terms;
		static string current;
		static readonly Dictionary<string, string> codes = new Dictionary<string, string> { { "English", "en" }, { "Japanese", "ja" } };

		static void Load()
		{
			if (terms != null) return;
			terms = new Dictionary<string, string[]>();
			languages = new List<string>();
			var file = Path.Combine(Resources.Folder, "I2Languages.csv");
			if (!File.Exists(file)) return;
			var rows = Csv(File.ReadAllText(file, Encoding.UTF8));
			if (rows.Count == 0) return;
			languages = rows[0].Skip(1).ToList();
			foreach (var r in rows.Skip(1))
				if (r.Count > 0 && r[0].Length > 0) terms[r[0]] = r.Skip(1).ToArray();
		}

		static List<List<string>> Csv(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				var c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else cell.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(cell.ToString()); cell.Clear();
					rows.Add(row); row = new List<string>();
				}
				else cell.Append(c);
			}
			if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
			return rows;
		}

		public static string CurrentLanguage
		{
			get { Load(); return current ?? (HasLanguage(Application.systemLanguage.ToString()) ? Application.systemLanguage.ToString() : languages.FirstOrDefault() ?? "English"); }
			// Setting only records the name, in the file's casing, and ignores a language the file
			// lacks; the plugin also re-localizes the texts on screen.
			set { Load(); if (HasLanguage(value)) current = languages.First(l => l.Equals(value, StringComparison.OrdinalIgnoreCase)); }
		}
		public static string CurrentLanguageCode
		{
			get => GetLanguageCode(CurrentLanguage);
		}
		public static bool HasLanguage(string language) { Load(); return languages.Any(l => l.Equals(language, StringComparison.OrdinalIgnoreCase)); }
		/// <summary>
		/// Codes come from this fixed table of two languages, and any other name is returned as
		/// given, whereas the plugin reads codes from its language sources.
		/// </summary>
		public static string GetLanguageCode(string language) => codes.TryGetValue(language, out var c) ? c : language;
		public static string GetLanguageFromCode(string code) => codes.FirstOrDefault(p => p.Value == code).Key;

		/// <summary>The full names of the terms whose category (the part before the last '/') is that one.</summary>
		public static List<string> GetTermsList(string category = null)
		{
			Load();
			if (category == null) return terms.Keys.ToList();
			return terms.Keys.Where(k => k.LastIndexOf('/') >= 0 && k.Substring(0, k.LastIndexOf('/')) == category).ToList();
		}

		public static string GetTranslation(string term)
		{
			Load();
			if (term == null || !terms.TryGetValue(term, out var row)) return string.Empty;
			var i = languages.IndexOf(CurrentLanguage);
			var text = i >= 0 && i < row.Length ? row[i] : "";
			// a term not translated falls back to the first language
			return text.Length > 0 ? text : row.FirstOrDefault() ?? string.Empty;
		}

		internal static void Reset() { current = null; terms = null; }
	}

	public static class ScriptLocalization
	{
		public static string Get(string term) => LocalizationManager.GetTranslation(term);
	}

	public static class GoogleTranslation
	{
		public static void Translate(string text, string languageCodeFrom, string languageCodeTo, Action<string> onTranslationReady)
		{
			Debug.Log("[translation service] " + languageCodeFrom + " -> " + languageCodeTo);
			onTranslationReady?.Invoke(text);
		}
	}
}
