/*
 * Holds the inspector settings and scene references that the generic GridLayouter reads through
 * its protected properties. These are the horizontal and vertical gaps between cells, the item
 * prefab, whose RectTransform width sets the square cell size, the containers for used and pooled
 * items, and the scroll content background that the layouter resizes. It also exposes a preferred
 * column count and minimum and maximum item sizes.
 */
using SolbeVan.Fenvitia;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class GridLayouterMono : UIElement
    {
        [Space]
        [Inline]
        [SerializeField]
        private int _preferredColumnCount;

        /// <summary>
        /// Gap added after each cell horizontally; it also counts toward the column count, so the
        /// last column needs room for it.
        /// </summary>
        [Inline]
        [SerializeField]
        private float _itemsMarginX;

        [Inline]
        [SerializeField]
        private float _itemsMarginY;

        [Inline]
        [SerializeField]
        private float _minItemSize;

        [Inline]
        [SerializeField]
        private float _maxItemSize;


        [Space]
        [InjectedAsset]
        [SerializeField]
        private GameObject _itemPrefab;

        /// <summary>
        /// Parent of the items currently laid out in the grid.
        /// </summary>
        [InjectedComponent]
        [SerializeField]
        private Transform _usedItemsContainer;

        /// <summary>
        /// Parent of the pooled items waiting to be reused; new items are created here.
        /// </summary>
        [InjectedComponent]
        [SerializeField]
        private Transform _unusedItemsContainer;

        [InjectedComponent]
        [SerializeField]
        private RectTransform _scrollRectContentBackground;


        // GETTERS & SETTERS

        public int PreferredColumnCount { get => _preferredColumnCount; }
        public float ItemsMarginX { get => _itemsMarginX; }
        public float ItemsMarginY { get => _itemsMarginY; }
        public float ItemSizeMin { get => _minItemSize; }
        public float ItemSizeMax { get => _maxItemSize; }
        public GameObject ItemPrefab { get => _itemPrefab; }
        public Transform UsedItemsContainer { get => _usedItemsContainer; }
        public Transform UnusedItemsContainer { get => _unusedItemsContainer; }
        public RectTransform ScrollRectContentBackground { get => _scrollRectContentBackground; }

    }
}
