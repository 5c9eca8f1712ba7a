/*
 * Clickable sort-option item. It shows its label text, reports the string form of its SortingKind
 * on click, and shows or hides a selected icon through SetSelected.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSortRectItem : DropdownRectItem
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
            // The receiver gets only the string form and must convert it back to a sorting kind
            // itself.
            _buttonClickCallback((data as DropdownSortRectItemData).SortingKind.ToString());
        }

        protected override void SetAppearanceFromData()
        {
            base.SetAppearanceFromData();
            DropdownSortRectItemData mData = data as DropdownSortRectItemData;
            _labelTextMesh.Text = mData.Label;
        }

        public void SetSelected(bool selected)
        {
            _isSelected = selected;
            _isSelectedIcon.gameObject.SetActive(_isSelected);
        }

        public ProductSortingKind SortingKind
        {
            get
            {
                // Valid only after DisplayData has stored data of this item's type.
                return (data as DropdownSortRectItemData).SortingKind;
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
