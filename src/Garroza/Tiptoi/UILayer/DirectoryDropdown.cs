/*
 * Shared layout base for filter dropdowns. Subclasses supply the item data, and after the base
 * layout runs, the dropdown region's width is capped so the type label beside it keeps its space.
 * It also exposes the type label and its RectTransform.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    public abstract class DirectoryDropdown : StateDropdown
    {
        /// <summary>
        /// Upper bound, in layout units, for the dropdown region's width.
        /// </summary>
        public const int MAX_WIDTH_WITH_LABEL = 180;

        protected abstract override void GenerateItemDatas(out List<DropdownSelectableRectItemData> itemDatas);

        public override void UpdateLayout()
        {
            base.UpdateLayout();
            var widthContainingAllChildren = RectTransform.rect.width;

            //The width of the rect region should shrink such that the type label text can display fully without cutting off or clipping
            var dropdownRectRegionTargetWidth = widthContainingAllChildren;

            // Worked example: a total width of 250 is capped to 180, while a total width of 150
            // stays 150.
            var maxWidthWithLabelOutsideDropdownButton = Mathf.Min(dropdownRectRegionTargetWidth, MAX_WIDTH_WITH_LABEL);

            // The region's size is reassigned through CloneAndSetX with the capped width as its x
            // value.
            RectRegionSizeDelta = RectRegionSizeDelta.CloneAndSetX(maxWidthWithLabelOutsideDropdownButton);

            RectTransform rectTransform = dropdownTypeTextMesh.GetComponent<RectTransform>();
            // The label's right offset is set to minus the region width, e.g. -180 in the capped
            // case, so the label ends where the region begins.
            rectTransform.offsetMax = rectTransform.offsetMax.CloneAndSetX(-maxWidthWithLabelOutsideDropdownButton);
        }

        private Vector2 RectRegionSizeDelta
        {
            get
            {
                return dropdownRectRegion.sizeDelta;
            }
            set
            {
                dropdownRectRegion.sizeDelta = value;
            }
        }

        public TipToiTextMesh TypeTextMesh
        {
            get
            {
                return dropdownTypeTextMesh;
            }
        }
        
        public RectTransform TypeTextMeshRT
        {
            get
            {
                return dropdownTypeTextMesh.GetComponent<RectTransform>();
            }
        }
    }
}
