/*
 * Clickable item that shows a label from DropdownSelectableRectItemData. A click reports the
 * item's state id through the callback given to Wake, and IsSelected keeps the selected icon in
 * step with the flag.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSelectableRectItem : DropdownRectItem
    {
        [InjectedComponent]
        [UnityEngine.SerializeField] private Button _button;
        [InjectedComponent]
        [UnityEngine.SerializeField] private Image _isSelectedIcon;
        [InjectedComponent]
        [UnityEngine.SerializeField] private TipToiTextMesh _labelTextMesh;

        private OnStringButtonClick _buttonClickCallback;
        private bool _isSelected;

        /// <summary>
        /// Each call adds another click listener, so it should run once per item. The icon starts
        /// hidden.
        /// </summary>
        public void Wake(OnStringButtonClick onButtonClickCallback)
        {
            _buttonClickCallback = onButtonClickCallback;
            _button.onClick.AddListener(OnButtonClick);
            _isSelectedIcon.gameObject.SetActive(false);
        }

        public void OnButtonClick()
        {
            // Data is null until DisplayData has run, so a click before that cannot supply a state
            // id.
            _buttonClickCallback(Data.StateId);
        }

        protected override void SetAppearanceFromData()
        {
            base.SetAppearanceFromData();
            _labelTextMesh.Text = Data.LabelText;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                _isSelectedIcon.gameObject.SetActive(_isSelected);
            }
        }

        public DropdownSelectableRectItemData Data
        {
            // Null if the stored data is of another type.
            get { return data as DropdownSelectableRectItemData; }
        }
    }
}
