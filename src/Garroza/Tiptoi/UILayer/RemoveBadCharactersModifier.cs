/*
 * Deletes every character that is not an ASCII letter, digit or space, so "Bär-Spiel 2" becomes
 * "Br Spiel 2".
 */
using System.Text.RegularExpressions;

namespace Garroza.Tiptoi.UILayer
{
    public class RemoveBadCharactersModifier
    {
        public string Apply(string inputString)
        {
            return Regex.Replace(inputString, "[^a-zA-Z0-9 ]+", "");
        }
    }
}
