/*
 * Base pooled tile for LiquidGrid: Wake records the tile's reference size and starting font size,
 * Feed stores the data and calls UpdateDisplay for subclasses, and setting Dimensions resizes the
 * rect and scales the text with it.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    public class LiquidGridItem : UIElement
    {
        const float MIN_TEXT_SIZE_FACTOR = 0.8f;
        [InjectedComponent, SerializeField] protected TipToiTextMesh textMesh;

        protected Dimensions originalDimensions;
        protected float originalTextSize;

        protected LiquidGridItemData data;

        public virtual void Wake(Dimensions originalDimensions)
        {
            this.originalDimensions = originalDimensions;
            originalTextSize = textMesh.FontSize;
            textMesh.Color = TiptoiStyleManager.FontColorGrey;
        }

        public virtual void Feed(LiquidGridItemData cData)
        {
            data = cData;
            UpdateDisplay();
        }

        protected virtual void UpdateDisplay() { }

        protected TipToiTextMesh TextMesh
        {
            get
            {
                return textMesh;
            }
        }

        public override Dimensions Dimensions
        {
            set
            {
                RectTransform.sizeDelta = value.ToVector2();
                // Font size follows width relative to the wake-time width but never drops below
                // 80%: width 150 against 200 gives 0.75, raised to 0.8, so a 30 pt font becomes
                // 24.
                textMesh.FontSize = originalTextSize * Mathf.Max((Width / originalDimensions.width), MIN_TEXT_SIZE_FACTOR);
            }
        }
    }
}
