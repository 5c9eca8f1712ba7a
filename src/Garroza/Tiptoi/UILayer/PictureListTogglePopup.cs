/*
 * Picture list popup with an extra toggle, set up the same way as in OneButtonTogglePopup: it is
 * reset to off on each Show, placed by its label's width, and reports its state to the data's
 * ToggleCallback.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class PictureListTogglePopup : PictureListPopup
    {
        [Space]
        [SerializeField]
        [InjectedComponent]
        private ToggleButton _toggleButton;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _toggleButtonTextMesh;

        public override void Wake(OnPopupButton onConfirmed, OnPopupButton onDenied)
        {
            base.Wake(onConfirmed, onDenied);

            _toggleButton.Wake();
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            _toggleButtonTextMesh.Text = PopupData.ToggleButtonData.Text;

            RectTransform toggleTransform = _toggleButton.gameObject.GetComponent<RectTransform>();
            // x = -(toggle width + label preferred width) / 2 with y unchanged, so widths of 40
            // and 120 give -80.
            toggleTransform.anchoredPosition = new Vector2(-(toggleTransform.rect.width + _toggleButtonTextMesh.PreferredWidth) / 2f, toggleTransform.anchoredPosition.y);
            _toggleButton.SetToggle(false);
            // Replaces, rather than adds to, the handler from the previous Show.
            _toggleButton.ToggleCallback = OnToggleButtonClick;
        }

        private void OnToggleButtonClick(ToggleButton toggleButton)
        {
            PopupData.ToggleButtonData.ToggleCallback(toggleButton.IsToggled);
        }

        public PictureListTogglePopupData PopupData => (PictureListTogglePopupData)Data;
    }
}
