/*
 * Popup with three buttons. Wake adds PopupCover's three handlers to the buttons in order. Show
 * labels each button from the matching ButtonData of its ThreeButtonPopupData, which also decides
 * the callback each press runs.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ThreeButtonPopup : Popup
    {
        [SerializeField]
        [InjectedComponent]
        private Button _button1;

        [SerializeField]
        [InjectedComponent]
        private Button _button2;

        [SerializeField]
        [InjectedComponent]
        private Button _button3;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _buttonTextMesh1;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _buttonTextMesh2;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _buttonTextMesh3;

        public virtual void Wake(OnPopupButton onButton1, OnPopupButton onButton2, OnPopupButton onButton3)
        {
            // Each call adds another listener, so calling Wake twice would run a handler twice per
            // click.
            _button1.onClick.AddListener(onButton1.Invoke);
            _button2.onClick.AddListener(onButton2.Invoke);
            _button3.onClick.AddListener(onButton3.Invoke);
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            _buttonTextMesh1.Text = PopupData.Button1Data.Text;
            _buttonTextMesh2.Text = PopupData.Button2Data.Text;
            _buttonTextMesh3.Text = PopupData.Button3Data.Text;
        }

        /// <summary>
        /// Throws InvalidCastException if the shown data is not ThreeButtonPopupData.
        /// </summary>
        private ThreeButtonPopupData PopupData => (ThreeButtonPopupData)Data;
    }
}
