/*
 * Converts between the app's Language values and the UI's LanguageKind values, and looks up
 * localized texts either in the manager's current language or in a given language. Every lookup
 * goes through LocalizationManager keyed by a LanguageKind, so each Language is converted first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Language = Garroza.Tiptoi.Common.Language;

namespace Garroza.Tiptoi.UILayer.AppControl.Divisions {
    public class LanguageHelper {

        /// <summary>
        /// none maps to UNINITIALIZED; de and any unlisted kind fall through to GERMAN.
        /// </summary>
        public static Garroza.Tiptoi.Common.Language ConvertLanguageKindToLanguage(LanguageKind languageKind) {
            switch (languageKind) {
                case LanguageKind.none: return Language.UNINITIALIZED;
                case LanguageKind.fr: return Language.FRENCH;
                case LanguageKind.it: return Language.ITALIAN;
                case LanguageKind.nl: return Language.DUTCH;
                case LanguageKind.ru: return Language.RUSSIA;
                default: return Language.GERMAN;
            }
        }

        /// <summary>
        /// The reverse mapping, with GERMAN and any unlisted value becoming de. For example, RUSSIA
        /// goes to ru and back to RUSSIA.
        /// </summary>
        public static LanguageKind ConvertLanguageToLanguageKind(Garroza.Tiptoi.Common.Language language) {
            switch (language) {
                case Language.UNINITIALIZED: return LanguageKind.none;
                case Language.FRENCH: return LanguageKind.fr;
                case Language.ITALIAN: return LanguageKind.it;
                case Language.DUTCH: return LanguageKind.nl;
                case Language.RUSSIA: return LanguageKind.ru;
                default: return LanguageKind.de;
            }
        }

        /// <summary>
        /// Gives the language's name in the manager's current language. For example, DUTCH in a
        /// French manager gives the French word for Dutch. UNINITIALIZED and unlisted values leave
        /// the text empty.
        /// </summary>
        public static String GetLocalizedLanguageNameByLanguage(Garroza.Tiptoi.Common.Language language) {
            var languageText = "";
            switch (language) {
                case Language.GERMAN:
                    languageText = GetText("language_german");
                    break;
                case Language.FRENCH:
                    languageText = GetText("language_french");
                    break;
                case Language.ITALIAN:
                    languageText = GetText("language_italian");
                    break;
                case Language.DUTCH:
                    languageText = GetText("language_dutch");
                    break;
                case Language.RUSSIA:
                    languageText = GetText("language_russian");
                    break;
            }

            return languageText;
        }

        /// <summary>
        /// Returns a text using the currently set manager language.
        /// </summary>
        public static string GetText(string localizationKey) {
            // The manager language is read on every call, so texts follow a language switch
            // without any cached state.
            var managerLanguage = TiptoiServices.ManagerController.GetLanguage();
            var managerLanguageKind = ConvertLanguageToLanguageKind(managerLanguage);
            return LocalizationManager.Instance.Get(localizationKey, managerLanguageKind);
        }

        /// <summary>
        /// Returns a text for a specific language, using that very language.
        /// </summary>
        public static string GetLanguageTextInLanguage(Language language) {
            // Each language names itself: FRENCH gives the key language_french, looked up in fr.
            var languageKind = ConvertLanguageToLanguageKind(language);
            var key = "";
            switch (languageKind) {
                case LanguageKind.de: key = "language_german";
                    break;
                case LanguageKind.fr: key = "language_french";
                    break;
                case LanguageKind.it: key = "language_italian";
                    break;
                case LanguageKind.nl: key = "language_dutch";
                    break;
                case LanguageKind.ru: key = "language_russian";
                    break;
            }
            return LocalizationManager.Instance.Get(key, languageKind);
        }

        public static List<LanguageKind> GetLanguageKinds() {
            // Every kind except none, in the order Enum.GetValues returns, which sorts by
            // underlying value.
            return Enum.GetValues(typeof(LanguageKind))
                .Cast<LanguageKind>()
                .Where(kind => kind != LanguageKind.none)
                .ToList();
        }
    }
}
