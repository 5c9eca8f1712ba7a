/*
 * Popup with confirm and deny buttons, and the base for the picture list, input field and tracking
 * popups. Wake adds PopupCover's two handlers, and Show labels confirm from Button1Data and deny
 * from Button2Data.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class TwoButtonPopup : Popup
    {
        [SerializeField]
        [InjectedComponent]
        protected Button confirmButton;

        [SerializeField]
        [InjectedComponent]
        protected Button denyButton;

        [SerializeField]
        [InjectedComponent]
        protected TipToiTextMesh confirmButtonTextMesh;

        [SerializeField]
        [InjectedComponent]
        protected TipToiTextMesh denyButtonTextMesh;

        public virtual void Wake(OnPopupButton onConfirmed, OnPopupButton onDenied)
        {
            confirmButton.onClick.AddListener(onConfirmed.Invoke);
            denyButton.onClick.AddListener(onDenied.Invoke);
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            confirmButtonTextMesh.Text = PopupData.Button1Data.Text;
            denyButtonTextMesh.Text = PopupData.Button2Data.Text;
        }

        private TwoButtonPopupData PopupData => (TwoButtonPopupData)Data;
    }
}
