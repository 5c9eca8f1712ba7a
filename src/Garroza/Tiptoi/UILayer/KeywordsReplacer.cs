/*
 * Replaces every occurrence of each keyword with one replacement string. Each keyword is used as a
 * case-insensitive regular expression, not a literal.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Garroza.Tiptoi.UILayer
{
    public class KeywordsReplacer
    {
        #region constructors
        public KeywordsReplacer(string replacerString, List<string> keywords)
        {
            ReplacerString = replacerString;
            Keywords = keywords;
        }
        #endregion

        #region public methods
        public string Apply(string input)
        {
            // Keywords are applied in list order, so each later keyword sees the text produced by
            // the earlier ones.
            foreach (var keyword in Keywords)
            {
                // The replacement string goes through Regex substitution, so a "$" in it would be
                // read as a group reference.
                input = Regex.Replace(input, keyword, ReplacerString, RegexOptions.IgnoreCase);
            }
            return input;
        }
        #endregion
        
        #region properties
        public string ReplacerString
        {
            get;
            private set;
        }

        public List<string> Keywords
        {
            get;
            private set;
        }
        #endregion
    }
}
