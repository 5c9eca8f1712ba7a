/*
 * A ForwardingButton that swaps the sprite of a second Image on pointer down, up, enter and exit,
 * using its own normal sprite and SpriteState. Each override runs the ForwardingButton handling
 * first, so its callbacks and SwallowEvents apply. The second image is updated even when events
 * are swallowed.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class SeperatedIconButton : ForwardingButton
    {
        [Space]
        [InjectedComponent(true)]
        [SerializeField]
        private Image _secondaryImage;
        private Sprite _secondaryNormalSprite;

        private SpriteState _secondarySpriteState;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            _secondaryImage.sprite = _secondarySpriteState.pressedSprite;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // Releasing over the button shows the highlighted sprite; releasing elsewhere shows
            // the normal one.
            _secondaryImage.sprite = PointerIsHovering(eventData) ? _secondarySpriteState.highlightedSprite : _secondaryNormalSprite;
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Re-entering while this button still holds the press shows the pressed sprite rather
            // than the highlighted one.
            _secondaryImage.sprite = PointerIsPressed(eventData) ? _secondarySpriteState.pressedSprite : _secondarySpriteState.highlightedSprite;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            _secondaryImage.sprite = _secondaryNormalSprite;
        }

        /// <summary>
        /// Applies the sprite at once, while SecondarySpriteState only takes effect on the next
        /// pointer event.
        /// </summary>
        public Sprite SecondaryNormalSprite
        {
            set
            {
                _secondaryNormalSprite = value;
                _secondaryImage.sprite = _secondaryNormalSprite;
            }
        }

        public SpriteState SecondarySpriteState
        {
            set
            {
                _secondarySpriteState = value;
            }
        }
    }
}
