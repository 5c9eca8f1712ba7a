/*
 * Inspector-configured component that holds a liquid grid's scroll view references, tile prefab,
 * pool container and layout numbers. These are exposed through read-only properties that
 * LiquidGrid reads on every layout pass, and the grid also reads and writes this component's Width
 * and Height.
 */
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    public class LiquidGridMono : UIElement
    {
        [InjectedComponent, SerializeField]
        ScrollRect _scrollRect;
        [InjectedComponent, SerializeField]
        RectTransform _scrollRectContentBackground;
        [InjectedComponent, SerializeField]
        Scrollbar _scrollBar;

        [InjectedAsset, SerializeField, Space]
        GameObject _itemPrefab;
        [InjectedComponent, SerializeField]
        Transform _unusedItemsContainer;

        [Inline, SerializeField, Space]
        int _preferredColumnCount;
        /// <summary>
        /// Horizontal gap added to each tile's width in all spacing calculations.
        /// </summary>
        [Inline, SerializeField]
        float _itemsMarginX;
        [Inline, SerializeField]
        float _itemsMarginY;
        [Inline, SerializeField, Space]
        float _minItemSize;
        [Inline, SerializeField]
        float _maxItemSize;

        public int PreferredColumnCount
        {
            get
            {
                return _preferredColumnCount;
            }
        }

        public float ItemsMarginX
        {
            get
            {
                return _itemsMarginX;
            }
        }

        public float ItemsMarginY
        {
            get
            {
                return _itemsMarginY;
            }
        }

        public float ItemSizeMin
        {
            get
            {
                return _minItemSize;
            }
        }

        public float ItemSizeMax
        {
            get
            {
                return _maxItemSize;
            }
        }

        public GameObject ItemPrefab
        {
            get
            {
                return _itemPrefab;
            }
        }

        public Transform UnusedItemsContainer
        {
            get
            {
                return _unusedItemsContainer;
            }
        }
        public ScrollRect ScrollRect
        {
            get
            {
                return _scrollRect;
            }
        }

        public Scrollbar ScrollBar
        {
            get
            {
                return _scrollBar;
            }
        }

        public RectTransform ScrollRectContentBackground
        {
            get
            {
                return _scrollRectContentBackground;
            }
        }
    }
}
