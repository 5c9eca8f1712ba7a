/*
 * Shows a sprite for the connected pen chosen by its hardware generation, plus a button whose
 * clicks are forwarded to the callback given to Wake. Wake must run before any click, and Localize
 * sets the button label.
 */
namespace Garroza.Tiptoi.UILayer
{
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito;
    using Garroza.Tiptoi.BusinessLayer;
    using Garroza.Tiptoi.Common;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Used in the pen screen to display an image of the connected pen and a localized button to check and delete corrupted files. </summary>
    public class PenShowcase : UIElement
    {
        [InjectedComponent(true), SerializeField]
        private Image _showcaseImage;
        [InjectedAsset(true), SerializeField]
        private Sprite _penGen1Sprite;
        [InjectedAsset(true), SerializeField]
        private Sprite _penGen2Sprite;
        [InjectedAsset(true), SerializeField]
        private Sprite _penGen3Sprite;
        [InjectedAsset(true), SerializeField]
        private Sprite _penRev12Sprite;

        [Space, InjectedComponent(true), SerializeField]
        private ForwardingButton _button;
        [InjectedComponent(true), SerializeField]
        private TipToiTextMesh _buttonTextMesh;

        private Action _onButtonClick;

        public void Wake(Action onButtonClick)
        {
            _onButtonClick = onButtonClick;

            // The button reports pointer clicks to OnButtonClick, which drops the event data and
            // calls the stored callback.
            _button.PointerClickCallback = OnButtonClick;
        }

        public void Localize()
        {
            _buttonTextMesh.Text = Localizer.Get("pen_screen_check_and_delete_corrupted_files_button");
        }

        private void OnButtonClick(PointerEventData eventData)
        {
            _onButtonClick.Invoke();
        }

        /// <summary> Shows the current pen or gets rid of it all together if parameter is null. </summary>
        public void Showcase(Pen pen)
        {
            if (pen == null)
            {
                // A null pen clears the sprite instead of keeping the previous pen's image.
                _showcaseImage.sprite = null;

                return;
            }

            _showcaseImage.sprite = GetSpriteFor(pen.Generation);
        }

        private Sprite GetSpriteFor(Generation generation)
        {
            // Generations map to four sprites in groups; REV11 shares the sprite of REV4 to REV6.
            switch (generation)
            {
                case Generation.REV1:
                case Generation.REV2:
                case Generation.REV3:
                    return _penGen1Sprite;
                case Generation.REV4:
                case Generation.REV5:
                case Generation.REV6:
                case Generation.REV11:
                    return _penGen2Sprite;
                case Generation.REV7:
                case Generation.REV8:
                case Generation.REV9:
                case Generation.REV10:
                    return _penGen3Sprite;
                case Generation.REV12:
                    return _penRev12Sprite;
            }

            // Any generation not listed above falls back to the first sprite.
            return _penGen1Sprite;
        }
    }
}
