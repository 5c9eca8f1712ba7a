/*
 * Variant that sizes items from the screen height. RecalculateItemHeight scales the standard item
 * height and sets the open height to fit _visibleItemCount items plus top and bottom padding. It
 * then passes the new height to each item and re-applies the open state if the dropdown is
 * expanded.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropDownSearchbarRectMonobehaviour : DropdownRectMonobehaviour
    {
        [Space]
        [Inline]
        [SerializeField] private float _standardItemHeight;
        [Inline]
        [SerializeField] private float _maxSizeScale;
        [Inline]
        [SerializeField] private float _minScreenHeight;

        [Space]
        [Inline]
        [SerializeField] private float _topPadding;
        [Inline]
        [SerializeField] private int _visibleItemCount;
        
        public void RecalculateItemHeight (List<DropdownSearchbarItem> items)
        {
            // Example: a 1080-pixel screen with _minScreenHeight 720 gives 1.5, which
            // _maxSizeScale may lower. There is no lower bound, so smaller screens shrink the
            // items.
            var scale = Mathf.Min(Screen.height / _minScreenHeight, _maxSizeScale);
            ItemHeight = _standardItemHeight * scale;
            // A later Expand replaces this height with the container height when
            // _rectCoversAllItems is set.
            ExpandedRectHeight = BottomPadding + _topPadding + _visibleItemCount * ItemHeight;
            for (var i = 0; i < items.Count; i++) {
                items [i].SetHeight (ItemHeight, scale);
            }
            if (IsExpanded) {
                SetExpanded ();
            }
        }
    }
}
