/*
 * Loads a tab-separated translation table from a text asset into per-language maps and serves
 * lookups by key. Import parses rows into Put, which keeps one value per language and key. The Get
 * overloads read entries back, falling back to German when a language has no entries and to a
 * language#key marker when a key is missing. PreferredLanguage resolves from an inspector preset
 * or the system language and also drives the locale tag and font choice. Wake publishes Instance
 * and performs the import, so it must run before lookups go through Instance.
 */
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using TMPro;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
	public class LocalizationManager : MonoBehaviour
	{
		[InjectedAsset(true), SerializeField] TextAsset fileToImport;
		[Inline(true), SerializeField] LanguageKind languagePreset;
		[Inline(true), SerializeField] bool _showDebugMessages;
		
		/// <summary>
		/// Lazily created outer map keyed by language code, each value holding that language's
		/// key-to-text entries.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> dictionary
		{
			get
			{
				if(_dictionary == null){ 
					_dictionary = new Dictionary<string, Dictionary<string, string>>();
				}
				return _dictionary;
			}
		}

		[Space, InjectedAsset(true), SerializeField] TMP_FontAsset _standardFontAsset;
		[InjectedAsset(true), SerializeField] TMP_FontAsset _cyrillicFontAsset;
		
		Dictionary<string, Dictionary<string, string>> _dictionary;
		LanguageKind _currentPreferredLanguage;
		
		const int COLUMN_CATEGORY = 0;
		const int COLUMN_KEY = 1;
		const int COLUMN_DESCRIPTION = 2;
		const int COLUMN_FIRST_LANGUAGE = 2;
		const string LINE_FEED = "\n";
		const string CARRIAGE_RETURN = "\r";
		const string TABULATOR = "\t";
		
		
		/// <summary>
		/// Later rows win: an existing key is removed and re-added, so a duplicate key keeps the
		/// last imported value.
		/// </summary>
		public void Put(string language, string key, string value){
			if (!dictionary.ContainsKey(language))
			{
				dictionary.Add(language, new Dictionary<string, string> {{key, value}});
				return;
			}
			
			dictionary.TryGetValue(language, out var templateValues);
			if (templateValues.ContainsKey(key))
			{
				templateValues.Remove(key);
				
			}
			templateValues.Add(key, value);
		}

		/// <summary>
		/// A missing language or key returns a visible marker, e.g. language de with key title
		/// gives de#title.
		/// </summary>
		public string Get(string language, string key){
			if (dictionary.ContainsKey(language))
			{
				dictionary.TryGetValue(language, out var values);
				if (values.ContainsKey(key))
				{
					values.TryGetValue(key, out var result);
					return result;
				}
			}
			return language + "#" + key;
		}

		public string Get(string key){
			return Get(
				LocaFailSafeLanguage(PreferredLanguage),
				key
			);
		}
		
		public string Get(string key, LanguageKind languageKind)
		{
			return Get(
				LocaFailSafeLanguage(languageKind), 
				key
			);
		}

		/// <summary>
		/// Expects row 0 as a header whose columns from index 2 on hold language codes matching
		/// LanguageKind names such as de or fr; each later row holds category, key, then one text
		/// per language. Example: the tab-separated header cat, key, de, fr with the row menu,
		/// play, Spielen, Jouer stores de/play as Spielen and fr/play as Jouer.
		/// </summary>
		public void Import (string text){
			if(_showDebugMessages){
				Debug.Log ("Importing localization data...");
			}

			string[] lines = text.Split (LINE_FEED.ToCharArray ());
			if(lines.Length < 3){
				Debug.LogError("Less then 2 lines, no import possible");
				return;
			}

			string[] languages = lines [0].Split (TABULATOR.ToCharArray ());
			for(int j = COLUMN_FIRST_LANGUAGE; j < languages.Length; j++){
				string language = languages[j];
				if(!String.IsNullOrEmpty(language) && !CARRIAGE_RETURN.Equals(language))
				{
					language = language.Trim();
					languages[j] = language;
				}
			}
					
			// Starts after the header and stops before the last element of the split, so the final
			// line is never imported.
			for(int i = 1; i < lines.Length - 1; i++){
				string[] values = lines[i].Split (TABULATOR.ToCharArray ());
				if(values.Length < 3){
					Debug.LogError("i18n skipped empty line " + i);
					continue;
				}
                
				string key = values[1];
				if(String.IsNullOrEmpty(key)){
					if(_showDebugMessages){
						Debug.LogWarning ("Lacking KEY, skipping line " + i);
					}
					continue;
				}

				// Runs over this row's cells, stopping at the last header column.
				for(int j = COLUMN_FIRST_LANGUAGE; j < Math.Min(values.Length, languages.Length); j++){
					string language = languages[j].Trim();
					string value = values[j].Trim();
					if(String.IsNullOrEmpty(value)){
						if(_showDebugMessages){
							Debug.LogWarning ("Lacking VALUE, skipping cell " + i +","+ j);
						}
						continue;
					}
					
					string doubleQuote = "\"";
					// A cell wrapped in two quotes on each side loses two, and one wrapped in
					// single quotes loses one. Then doubled quotes collapse to one, a literal
					// backslash-n and carriage returns become line feeds, and the ellipsis
					// character becomes three dots.
					if (value.Length >= 4 && value.StartsWith (doubleQuote + doubleQuote)
					    && value.EndsWith (doubleQuote + doubleQuote)) {
						value = value.Substring (2, value.Length - 4);
					} else if (value.StartsWith (doubleQuote)
					           && value.EndsWith (doubleQuote)) {
						value = value.Substring (1, value.Length - 2);
					}
					value = value.Replace (@"""""", @"""");
					value = value.Replace (@"\n", LINE_FEED);
					value = value.Replace (CARRIAGE_RETURN, LINE_FEED);
					value = value.Replace (@"…", @"...");
					
					Put (language, key, value);
				}
			}
		}

		public string CurrentLocale()
		{
			return PreferredLanguage switch
			{
				LanguageKind.de => "de-DE",
				LanguageKind.fr => "fr-FR",
				LanguageKind.it => "it-IT",
				LanguageKind.nl => "nl-NL",
				LanguageKind.ru => "ru-RU",
				_ => "de-DE"
			};
		}

		/// <summary>
		/// Uses the requested language only if the import produced entries for it; otherwise
		/// German, so lookups for an unloaded language return German text.
		/// </summary>
		string LocaFailSafeLanguage(LanguageKind languageToCheck)
		{
			return dictionary.ContainsKey(languageToCheck.ToString()) 
				? languageToCheck.ToString() 
				: LanguageKind.de.ToString();
		}

		public LanguageKind PreferredLanguage
		{
			get
			{
				// The first read fills an unset language from the system language. A non-none
				// preset then overrides it on every read, so a value set through the setter lasts
				// only while no preset is configured.
				if (_currentPreferredLanguage == LanguageKind.none)
				{
					_currentPreferredLanguage = SystemLanguage;
				}
				if (languagePreset != LanguageKind.none)
				{
					_currentPreferredLanguage = languagePreset;
				}
				return _currentPreferredLanguage;
			}
			
			set => _currentPreferredLanguage = value;
		}

		LanguageKind SystemLanguage
		{
			get
			{
				switch (Application.systemLanguage)
				{
					case UnityEngine.SystemLanguage.French:
						return LanguageKind.fr;
					
					case UnityEngine.SystemLanguage.German:
						return LanguageKind.de;
					
					case UnityEngine.SystemLanguage.Italian:
						return LanguageKind.it;
					
					case UnityEngine.SystemLanguage.Dutch:
						return LanguageKind.nl;

					case UnityEngine.SystemLanguage.Russian:
						return LanguageKind.ru;

					// Any system language outside the five handled ones maps to German.
					default:
						return LanguageKind.de;
				}
			}
		}

		public TMP_FontAsset GetLocalizedFontAsset(LanguageKind languageKind = LanguageKind.none)
		{
			// Reads the stored field, not PreferredLanguage, so without an argument the result
			// follows the language last resolved or set; only Russian selects the Cyrillic font.
			var language = languageKind != LanguageKind.none ? languageKind : _currentPreferredLanguage;
			if (language == LanguageKind.ru)
			{
				return _cyrillicFontAsset;
			}

			return _standardFontAsset;
		}
		
		/// <summary>
		/// Instance is set before the import, and both must happen before any lookup through
		/// Instance.
		/// </summary>
		public void Wake()
		{
			DeclareAsSingleton();
			LoadLocalizationFile();
		}

		public void LoadLocalizationFile()
		{
			Import(fileToImport.text);
		}
		
		void DeclareAsSingleton()
		{
			_instance = this;
		}

		static LocalizationManager _instance;
		
		public static LocalizationManager Instance => _instance;
	}
}
