/*
 * One-button popup with an extra toggle whose state is reported to the data's ToggleCallback on
 * each change. Show resets the toggle to off and places it according to its label's width.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class OneButtonTogglePopup : OneButtonPopup
    {
        [Space]
        [SerializeField]
        [InjectedComponent]
        private ToggleButton _toggleButton;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _toggleButtonTextMesh;

        public override void Wake(OnPopupButton onButtonClick)
        {
            base.Wake(onButtonClick);

            _toggleButton.Wake();
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            _toggleButtonTextMesh.Text = PopupData.ToggleButtonData.Text;

            RectTransform toggleTransform = _toggleButton.gameObject.GetComponent<RectTransform>();
            // Moves the toggle left by half of its own width plus the label's preferred width,
            // keeping y: a width of 40 and a label of 160 give x = -100.
            toggleTransform.anchoredPosition = new Vector2(-(toggleTransform.rect.width + _toggleButtonTextMesh.PreferredWidth) / 2f, toggleTransform.anchoredPosition.y);
            _toggleButton.SetToggle(false);
            // Assigned, not added, so each Show replaces the previous handler.
            _toggleButton.ToggleCallback = OnToggleButtonClick;
        }

        private void OnToggleButtonClick(ToggleButton toggleButton)
        {
            PopupData.ToggleButtonData.ToggleCallback(toggleButton.IsToggled);
        }

        private OneButtonTogglePopupData PopupData => (OneButtonTogglePopupData)Data;
    }
}
