/*
 * Immutable pair of a language and its icon sprite. Language entries read it for their
 * LanguageKind and icon image.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropDownLanguageRectItemData : DropdownRectItemData
    {
        private LanguageKind _languageKind;
        private Sprite _iconSprite;

        public DropDownLanguageRectItemData(LanguageKind languageKind, Sprite iconSprite)
        {
            this._languageKind = languageKind;
            this._iconSprite = iconSprite;
        }

        public LanguageKind LanguageKind
        {
            get { return _languageKind; }
        }

        public Sprite iconSprite
        {
            get { return _iconSprite; }
        }
    }
}
