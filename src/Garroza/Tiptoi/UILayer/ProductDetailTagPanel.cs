/*
 * Builds a wrapping set of tag items for a product or an audio product: one item per category plus
 * a final age-range item. UpdateDisplay records which of the two is shown, destroys and recreates
 * the items from the prefab, then lays them out left to right. An item wraps to a new row when it
 * would pass the panel's right edge in world space. The panel height is then stretched down to the
 * bottom of the last row so the owner can place content below it. Wake must run first to create
 * the list and the empty optionals.
 */
using SolbeVan.Fenvitia.Attributo;
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Utilito;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductDetailTagPanel : UIElement
    {
        /// <summary>
        /// Ages 4 and 7 with the localized suffix give "4-7 " followed by that suffix.
        /// </summary>
        private const string AGE_TAG_FORMAT = "{0}-{1} {2}";

        private const float ITEM_VERTICAL_DISTANCE = 5f;
        private const float ITEM_HORIZONTAL_DISTANCE = 10f;

        [InjectedComponent]
        [SerializeField]  private Transform _itemsContainer;
        [InjectedAsset]
        [SerializeField]  private GameObject _tagItemPrefab;

        private List<ProductDetailTagItem> _items;
        private Optional<Product> _displayedProduct;
        private Optional<AudioProduct> _displayedAudio;

        /// <summary>
        /// Reused buffer for GetWorldCorners; index 2 is the top-right corner.
        /// </summary>
        private Vector3[] _panelWorldCorners = new Vector3[4];

        public void Wake()
        {
            _items = new List<ProductDetailTagItem>();
            _displayedProduct = Optional<Product>.Empty();
            _displayedAudio = Optional<AudioProduct>.Empty();
        }
        
        public void UpdateDisplay(Product product)
        {
            _displayedProduct = Optional<Product>.Of(product);
            _displayedAudio = Optional<AudioProduct>.Empty();
            UpdateItems();
            UpdateLayout();
        }
        
        public void UpdateDisplay(AudioProduct audio)
        {
            _displayedProduct = Optional<Product>.Empty();
            _displayedAudio = Optional<AudioProduct>.Of(audio);
            UpdateItems();
            UpdateLayout();
        }
        
        /// <summary>
        /// Does nothing before Wake or without items. With an item height of 30 and a second row at
        /// -35, the bottom is -65, so the panel height becomes 65.
        /// </summary>
        public void UpdateLayout()
        {
            if (_items == null || _items.Count == 0)
            {
                return;
            }

            LayoutItems();
            float yBottom = _items[^1].AnchoredPosition.y - ItemHeight;
            RectTransform.sizeDelta =
                RectTransform.sizeDelta.CloneAndSetY(Mathf.Abs(yBottom));
        }

        /// <summary>
        /// Every item is assumed to be as tall as the prefab.
        /// </summary>
        private float ItemHeight => _tagItemPrefab.GetComponent<RectTransform>().rect.height;

        private void UpdateItems()
        {
            DeleteItems();
            CreateItems();
            LayoutItems();
        }

        private void CreateItems()
        {
            // Starts at 1 for the trailing age tag that follows the categories.
            int itemCount = 1;
            if (_displayedProduct.IsPresent)
            {
                itemCount += _displayedProduct.Get().Categories.Count;
            }
            else
            {
                itemCount += _displayedAudio.Get().Categories.Count;
            }
            
            
            for (int i = 0; i < itemCount; i++)
            {
                var item =
                    _tagItemPrefab.InstantiateFromPrefabAndGetComponent<ProductDetailTagItem>(_itemsContainer, false,
                        "Item");
                _items.Add(item);

                // Only the last index gets the age tag; every earlier index i maps to category i.
                if (i == itemCount - 1)
                {
                    int ageFrom = _displayedAudio.IsPresent ? _displayedAudio.Get().AgeFrom : _displayedProduct.Get().AgeFrom;
                    int ageTo = _displayedAudio.IsPresent ? _displayedAudio.Get().AgeTo : _displayedProduct.Get().AgeTo;
                    string ageTag = string.Format(AGE_TAG_FORMAT, ageFrom, ageTo, LocalizationManager.Instance.Get("product_detail_overlay_age_tag"));
                    item.SetTag(ageTag);
                }
                else
                {
                    string tag = _displayedAudio.IsPresent ? _displayedAudio.Get().Categories[i] : _displayedProduct.Get().Categories[i]; 
                    item.SetTag(tag);
                }
            }
        }

        private void DeleteItems()
        {
            // Removes from the front until the list is empty. Object.Destroy takes effect after
            // the current frame, but the list is cleared at once.
            while (_items.Count > 0)
            {
                Object.Destroy(_items[0].gameObject);
                _items.RemoveAt(0);
            }
        }

        private void LayoutItems()
        {
            
            // The panel's top-right x is the wrap limit for every item.
            RectTransform.GetWorldCorners(_panelWorldCorners);
            var right = _panelWorldCorners[2];

            Vector2 nextItemPosition = Vector2.zero;
            Vector2 lastItemSize = Vector2.zero;
            
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                // Each item starts one previous width plus 10 to the right of the previous item. A
                // first item at 0 with a width of 80 puts the second at 90.
                item.AnchoredPosition = nextItemPosition + new Vector2(lastItemSize.x, 0);
                
                bool isLineBreakRequired = false;
                
                var corners = new Vector3[4];
                item.RectTransform.GetWorldCorners(corners);
                var itemRight = corners[2];
                
                // The first item never wraps, even if it is wider than the panel.
                if (i > 0 && right.x < itemRight.x)
                {
                    isLineBreakRequired = true;
                }

                if (isLineBreakRequired)
                {
                    // A wrapped item starts a new row at x 0, one item height plus 5 below the
                    // previous row.
                    item.AnchoredPosition = new Vector2(0, nextItemPosition.y - ItemHeight - ITEM_VERTICAL_DISTANCE);
                }

                nextItemPosition = item.AnchoredPosition + new Vector2(ITEM_HORIZONTAL_DISTANCE, 0);
                lastItemSize = item.RectTransform.sizeDelta;
            }
        }
    }
}
