/*
 * Rewrites every "ß" as "ss" through the shared StringModifier pipeline; for example, "Straße"
 * becomes "Strasse".
 */
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public class EszettModifier : StringModifier
    {
        protected override List<KeywordsReplacer> GetReplacers()
        {
            return new List<KeywordsReplacer>
            {
                new KeywordsReplacer("ss", new List<string>{"ß"})
            };
        }
    }
}
