/*
 * Shows a text link whose color follows the pointer and opens a stored URL when clicked. Wake
 * stores the URL and hooks five handlers into the ForwardingButton; before it runs, the link
 * neither recolors nor opens anything.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class LinkButton : UIElement
    {
        [InjectedComponent(true)]
        [SerializeField]
        private ForwardingButton _button;

        [Space]
        [InjectedComponent(true)]
        [SerializeField]
        private Color _normalColor = Color.white;

        [InjectedComponent(true)]
        [SerializeField]
        private Color _hoverColor = Color.blue;

        [InjectedComponent(true)]
        [SerializeField]
        private Color _pressedColor = Color.magenta;


        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _textMesh;

        private string _targetUrl;
        private string _text;

        public void Wake(string targetUrl)
        {
            _targetUrl = targetUrl;
            // Each assignment replaces whatever callback the button held for that event, so
            // calling Wake again rebinds to the new URL.
            _button.PointerClickCallback = OnPointerClick;
            _button.PointerEnterCallback = OnPointerEnter;
            _button.PointerExitCallback = OnPointerExit;
            _button.PointerUpCallback = OnPointerUp;
            _button.PointerDownCallback = OnPointerDown;
        }

        private void OnPointerClick(PointerEventData pointerData)
        {
            Application.OpenURL(_targetUrl);
        }

        private void OnPointerEnter(PointerEventData pointerdata)
        {
            // Entering while this button still holds the press, after dragging off and back, shows
            // the pressed color instead of the hover color.
            _textMesh.Color = _button.PointerIsPressed(pointerdata) ? _pressedColor : _hoverColor;
        }

        private void OnPointerExit(PointerEventData pointerdata)
        {
            _textMesh.Color = _normalColor;
        }

        private void OnPointerUp(PointerEventData pointerdata)
        {
            // On release the color returns to hover if the pointer is still over the button,
            // otherwise to normal.
            _textMesh.Color = _button.PointerIsHovering(pointerdata) ? _hoverColor : _normalColor;
        }

        private void OnPointerDown(PointerEventData pointerdata)
        {
            _textMesh.Color = _pressedColor;
        }

        public string Text
        {
            set
            {
                _textMesh.Text = value;
            }
        }
    }
}
