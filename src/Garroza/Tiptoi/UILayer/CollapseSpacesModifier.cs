/*
 * Replaces each run of two or more space characters with one space; tabs are not affected, so "a
 * b" becomes "a b".
 */
using System.Text.RegularExpressions;

namespace Garroza.Tiptoi.UILayer
{
    public class CollapseSpacesModifier
    {
        public string Apply(string inputString)
        {
            Regex regex = new Regex("[ ]{2,}", RegexOptions.None);
            return regex.Replace(inputString, " ");
        }
    }
}
