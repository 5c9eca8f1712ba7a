/*
 * Popup with a single button and clickable links in its message. Wake wires the button once to the
 * handler PopupCover passes in. Show writes the button label and registers the data's link
 * callbacks on the message linker. Hide unregisters those same link ids before the base class
 * clears the data.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class OneButtonPopup : Popup
    {
        [SerializeField]
        [InjectedComponent]
        private Button _button;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _buttonTextMesh;

        [SerializeField]
        [InjectedComponent]
        private TextMeshLinker _messageTextMeshLinker;

        public virtual void Wake(OnPopupButton onButtonClick)
        {
            _button.onClick.AddListener(onButtonClick.Invoke);
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            _buttonTextMesh.Text = PopupData.ButtonData.Text;
            _messageTextMeshLinker.AddCallbacks(PopupData.LinkCallbacks);
        }

        public override void Hide()
        {
            // Hide also runs before any Show, because PopupCover hides each new instance, and
            // PopupData is still null then, so an empty id list is passed.
            List<string> linkIds = PopupData != null && PopupData.LinkCallbacks != null ?
                                    new List<string>(PopupData.LinkCallbacks.Keys) :
                                    new List<string>();
            _messageTextMeshLinker.RemoveCallbacks(linkIds);

            base.Hide();
        }

        private OneButtonPopupData PopupData => (OneButtonPopupData)Data;
    }
}
