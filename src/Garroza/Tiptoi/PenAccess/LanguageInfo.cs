/*
 * Plain holder pairing a numeric id with a Language and a firmware name, all set through the
 * constructor.
 */
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.PenAccess
{
    public class LanguageInfo
    {
        public int id;
        public Language language;
        public string firmwareName;

        public LanguageInfo(int id, Language language, string firmware)
        {
            this.id = id;
            this.language = language;
            firmwareName = firmware;
        }
    }
}
