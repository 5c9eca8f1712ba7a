/*
 * Immutable payload for one help tile: a click callback, a text and a sprite, all set by the
 * constructor and read by HelpLiquidGridItem.UpdateDisplay.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class HelpLiquidGridItemData : LiquidGridItemData
    {
        public HelpLiquidGridItemData(OnButtonClick onButtonClick, string displayedText, Sprite imageSprite)
        {
            ButtonClick = onButtonClick;
            DisplayedText = displayedText;
            ImageSprite = imageSprite;
        }

        public OnButtonClick ButtonClick
        {
            get;
        }

        public string DisplayedText
        {
            get;
        }

        public Sprite ImageSprite
        {
            get;
        }
    }
}
