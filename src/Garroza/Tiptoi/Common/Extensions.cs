/*
 * Small extension helpers: one maps Language values to locale codes, two format dictionaries and
 * lists as one-line strings, and one tests for a substring under a chosen string comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garroza.Tiptoi.Common
{
    public static class Extensions
    {
        public static string ToLocaleString(this Language language)
        {
            // A language without a case yields an empty string, not an exception.
            var localeString = string.Empty;
            switch (language) {
                case Language.DUTCH: localeString = "nl_NL"; break;
                case Language.ENGLISH: localeString = "en_GB"; break;
                case Language.FRENCH: localeString = "fr_FR"; break;
                case Language.GERMAN: localeString = "de_DE"; break;
                case Language.ITALIAN: localeString = "it_IT"; break;
                case Language.RUSSIA: localeString = "ru_RU"; break;
                default: break;
            }
            return localeString;
        }
        
        public static string PrettyPrint<TKey,TValue>(this IDictionary<TKey,TValue> dictionary)
        {
            // Example: a dictionary holding a→1 and b→2 prints as "{a=1,b=2}", in the dictionary's
            // enumeration order.
            return $"{{{string.Join(",", dictionary.Select(kv => kv.Key + "=" + kv.Value).ToArray())}}}";
        }

        public static string PrettyPrint<T>(this IList<T> list)
        {
            // Elements are joined with commas, e.g. "[1,2,3]".
            return $"[{string.Join(",", list.ToArray())}]";
        }

        public static bool Contains(this string targetString, string subString, StringComparison comparison)
        {
            // An empty subString is found at index 0, so the result is true for it.
            return targetString.IndexOf(subString, comparison) >= 0;
        }
    }
}
