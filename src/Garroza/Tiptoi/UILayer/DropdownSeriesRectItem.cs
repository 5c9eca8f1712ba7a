/*
 * Clickable item that shows its series string as its label and reports that same string on click.
 * SetSelected shows or hides its selected icon.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSeriesRectItem : DropdownRectItem
    {
        [InjectedComponent]
        [UnityEngine.SerializeField] private TipToiTextMesh _labelTextMesh;
        [InjectedComponent]
        [UnityEngine.SerializeField] private Image _isSelectedIcon;
        [InjectedComponent]
        [UnityEngine.SerializeField] private Button _button;

        private OnStringButtonClick _buttonClickCallback;
        private bool _isSelected;

        /// <summary>
        /// Each call adds another click listener, so it should run once per item. The icon starts
        /// hidden.
        /// </summary>
        public void Wake(OnStringButtonClick buttonClickCallback)
        {
            _buttonClickCallback = buttonClickCallback;
            _button.onClick.AddListener(OnButtonClick);
            _isSelectedIcon.gameObject.SetActive(false);
        }

        public void OnButtonClick()
        {
            // The data must have been set through DisplayData before a click, because the cast
            // result is dereferenced.
            _buttonClickCallback((data as DropdownSeriesRectItemData).Series.ToString());
        }

        protected override void SetAppearanceFromData()
        {
            base.SetAppearanceFromData();
            DropdownSeriesRectItemData mData = data as DropdownSeriesRectItemData;
            _labelTextMesh.Text = mData.Series;
        }

        public void SetSelected(bool selected)
        {
            _isSelected = selected;
            _isSelectedIcon.gameObject.SetActive(_isSelected);
        }

        public string Series
        {
            get
            {
                return (data as DropdownSeriesRectItemData).Series;
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
        }
    }
}
