/*
 * Help grid tile that shows a text and an image and forwards its button click to the callback of
 * whichever data it currently shows.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class HelpLiquidGridItem : LiquidGridItem
    {
        [InjectedComponent, SerializeField]
        private ForwardingButton _button;
        [InjectedComponent, SerializeField]
        private Image _image;

        OnButtonClick _onButtonClick;

        public override void Wake(Dimensions originalDimensions)
        {
            base.Wake(originalDimensions);
            // Bound once at wake; pooled tiles are refed, so the click target changes through
            // _onButtonClick in UpdateDisplay rather than here.
            _button.PointerClickCallback = OnButtonClick;
        }

        protected override void UpdateDisplay()
        {
            TextMesh.Text = Data.DisplayedText;
            _onButtonClick = Data.ButtonClick;
            _image.sprite = Data.ImageSprite;
        }

        public void OnButtonClick(PointerEventData eventData)
        {
            _onButtonClick();
        }

        HelpLiquidGridItemData Data
        {
            get
            {
                return data as HelpLiquidGridItemData;
            }
        }
    }
}
