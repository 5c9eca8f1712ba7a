/*
 * Data and view for one age entry. The data keeps the numeric age apart from its display text, so
 * the label can differ from the value reported. For example, data built as (5, anyText) shows
 * anyText but reports "5" on click. Wake stores the callback and hides the marker. IsSelected
 * reflects only the last SetSelected call.
 */
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownAgeRectItemData : DropdownRectItemData
    {
        private int _age;
        private string _text;

        public DropdownAgeRectItemData(int age, string text)
        {
            this._age = age;
            this._text = text;
        }

        public int Age
        {
            get { return _age; }
        }

        public string Text
        {
            get { return _text; }
        }
    }

    public class DropdownAgeRectItem : DropdownRectItem
    {
        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _labelTextMesh;
        [InjectedComponent(true)]
        [SerializeField]
        Image _isSelectedIcon;
        [InjectedComponent(true)]
        [SerializeField]
        Button _button;

        private OnStringButtonClick _buttonClickCallback;
        private bool _isSelected;

        public void Wake(OnStringButtonClick buttonClickCallback)
        {
            this._buttonClickCallback = buttonClickCallback;
            _button.onClick.AddListener(OnButtonClick);
            _isSelectedIcon.gameObject.SetActive(false);
        }

        public void OnButtonClick()
        {
            // Reports the numeric age, not the label text. The "as" cast yields null, and so
            // throws, if the data is of another type.
            _buttonClickCallback((data as DropdownAgeRectItemData).Age.ToString());
        }

        protected override void SetAppearanceFromData()
        {
            base.SetAppearanceFromData();

            // Label text comes from Text, not from Age.
            DropdownAgeRectItemData ageData = data as DropdownAgeRectItemData;
            _labelTextMesh.Text = ageData.Text;
        }

        public void SetSelected(bool selected)
        {
            this._isSelected = selected;
            _isSelectedIcon.gameObject.SetActive(_isSelected);
        }

        public int Age
        {
            get { return (data as DropdownAgeRectItemData).Age; }
        }

        /// <summary>
        /// Only SetSelected changes this value, and Wake does not reset it.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
        }
    }
}
