/*
 * Rewrites variant spellings to "puzzl..." forms. The order matters: "puzzel" must become "puzzle"
 * before the "puzze" rule runs, or "Puzzel" would turn into "puzzll". Replacements are always
 * lowercase.
 */
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public class PuzzleModifier : StringModifier
    {
        protected override List<KeywordsReplacer> GetReplacers()
        {
            return new List<KeywordsReplacer>
            {
                new KeywordsReplacer("puzzlen", new List<string>{"puzzeln"}),
                new KeywordsReplacer("puzzle", new List<string>{"puzzel"}),
                new KeywordsReplacer("puzzl", new List<string>{"puzze"})
            };
        }
    }
}
