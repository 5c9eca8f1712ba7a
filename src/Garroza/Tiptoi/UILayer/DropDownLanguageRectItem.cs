/*
 * A dropdown entry for one language. It reads its language and icon from
 * DropDownLanguageRectItemData attached as its data, shows that language's name and font, and
 * shows or hides a selected marker. A click hands the entry's LanguageKind to the callback given
 * in Wake, so Wake must run before the button is used.
 */
using Garroza.Tiptoi;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropDownLanguageRectItem : DropdownRectItem
    {
        [InjectedComponent(true)]
        [SerializeField]
        private Button _button;
        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _textMesh;
        [InjectedComponent(true)]
        [SerializeField]
        private Image _icon;
        [InjectedComponent(true)]
        [SerializeField]
        private GameObject _isSelectedIcon;

        private OnLanguageSwitchRequest _onLanguageSwitchRequest;

        public void Wake(OnLanguageSwitchRequest onLanguageSwitchRequest)
        {
            this._onLanguageSwitchRequest = onLanguageSwitchRequest;
            _button.onClick.AddListener(OnButtonClick);
        }

        /// <summary>
        /// The label text and its font both come from this entry's own LanguageKind, which reads
        /// the data, so call this only after data has been assigned.
        /// </summary>
        public void Localize()
        {
            _textMesh.Text = LanguageSwitcher.GetLanguageNameByLanguageKind(LanguageKind);
            _textMesh.OverrideFont(LanguageKind);
        }

        protected override void SetAppearanceFromData()
        {
            _icon.sprite = languageData.iconSprite;
        }

        private void OnButtonClick()
        {
            _onLanguageSwitchRequest(languageData.LanguageKind);
        }

        public LanguageKind LanguageKind
        {
            get { return languageData.LanguageKind; }
        }

        public bool IsSelected
        {
            set { _isSelectedIcon.SetActive(value); }
        }

        /// <summary>
        /// A direct cast, so any other data type throws InvalidCastException here rather than
        /// giving null.
        /// </summary>
        private DropDownLanguageRectItemData languageData
        {
            get { return (DropDownLanguageRectItemData)data; }
        }
    }
}
