/*
 * Deletes each case-insensitive occurrence of the ® keyword followed by a space. An occurrence
 * without that trailing space is kept.
 */
using System;
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public class RemoveTiptoiModifier : StringModifier
    {
        protected override List<KeywordsReplacer> GetReplacers()
        {
            string replacerString = String.Empty;
            List<string> keywords = new List<string> { "tiptoi® " } ;
            return new List<KeywordsReplacer>
            {
                new KeywordsReplacer(replacerString, keywords)
            };

        }
    }
}
