/*
 * Holds the data for one gender entry and the entry that shows it. The data class pairs an
 * AccountGender with its label text. The entry shows that label, hides its selected marker in
 * Wake, and on click reports the gender enum's ToString(), so the receiver gets a name rather than
 * the enum value. Data is read through an "as" cast, so a wrong data type gives null and a
 * NullReferenceException when its members are read.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.UI;
using Garroza.Tiptoi;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownAccountGenderRectItemData : DropdownRectItemData
    {
        private AccountGender _gender;
        private string _itemText;

        public DropdownAccountGenderRectItemData(AccountGender gender, string itemText)
        {
            this._gender = gender;
            this._itemText = itemText;
        }

        public AccountGender Gender
        {
            get { return _gender; }
        }

        public string ItemText
        {
            get { return _itemText; }
        }
    }

    public class DropdownAccountGenderRectItem : DropdownRectItem
    {
        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _labelTextMesh;
        [InjectedComponent(true)]
        [SerializeField]
        private Image _isSelectedIcon;
        [InjectedComponent(true)]
        [SerializeField]
        private Button _button;

        private OnStringButtonClick _buttonClickCallback;
        private bool _isSelected;

        public void Wake(OnStringButtonClick onButtonClickCallback)
        {
            this._buttonClickCallback = onButtonClickCallback;
            _button.onClick.AddListener(OnButtonClick);
            _isSelectedIcon.gameObject.SetActive(false);
        }

        public void OnButtonClick()
        {
            // ToString gives the member name for a defined enum value and its number otherwise, so
            // listeners must parse the same form back.
            _buttonClickCallback(Data.Gender.ToString());
        }

        protected override void SetAppearanceFromData()
        {
            // The base appearance runs first, then the label is overwritten from the data.
            base.SetAppearanceFromData();
            _labelTextMesh.Text = Data.ItemText;
        }

        public void SetSelected(bool selected)
        {
            _isSelected = selected;
            _isSelectedIcon.gameObject.SetActive(_isSelected);
        }

        /// <summary>
        /// Moves EventSystem focus to the button and leaves the selected marker unchanged.
        /// </summary>
        public void SetSelectedByKeyboard()
        {
            _button.Select();
        }

        private DropdownAccountGenderRectItemData Data
        {
            get { return (data as DropdownAccountGenderRectItemData); }
        }

        public AccountGender Gender
        {
            get
            {
                return Data.Gender;
            }
        }
    }
}
