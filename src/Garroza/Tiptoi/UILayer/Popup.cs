/*
 * Base for every popup: Show stores the data, activates the element and writes the headline and
 * message, and Hide clears the data and deactivates it. Subclasses call base.Show first and then
 * read their typed data from Data, which is null while the popup is hidden.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class Popup : UIElement
    {
        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _headlineTextMesh;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _messageTextMesh;

        private PopupData _data;

        public virtual void Show(PopupData data)
        {
            _data = data;
            Active = true;

            _headlineTextMesh.Text = _data.Headline;
            _messageTextMesh.Text = _data.Message;
        }

        public virtual void Hide()
        {
            _data = null;
            Active = false;
        }

        public PopupData Data => _data;
    }
}
