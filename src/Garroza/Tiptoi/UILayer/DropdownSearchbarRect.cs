/*
 * Search dropdown data and its list. Each data item carries a product id, name, categories and
 * thumbnail. The rect creates rows, gives each the searchbar and the click relay, and subscribes
 * to window resizes. After generation and on each resize it asks a
 * DropDownSearchbarRectMonobehaviour to recompute row heights, then lays the rows out top to
 * bottom and sets the container height to fit them.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSearchbarItemData : DropdownRectItemData
    {
        private string _id;
        private string _name;
        private List<string> _categories;
        private Picture _thumbnailPicture;

        public DropdownSearchbarItemData(string id, string name, List<string> categories, Picture thumbnailPicture)
        {
            this._id = id;
            this._name = name;
            // The list is stored, not copied, so later changes by the caller appear on the next
            // appearance update.
            this._categories = categories;
            this._thumbnailPicture = thumbnailPicture;
        }

        public string Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public List<string> Categories
        {
            get { return _categories; }
        }

        public Picture ThumbnailPicture
        {
            get { return _thumbnailPicture; }
        }
    }

    public class DropdownSearchbarRect : DropdownRect<DropdownSearchbarItem, DropdownSearchbarItemData>
    {
        private DropdownSearchbar _dropdownSearchbar;
        private OnStringButtonClick _onItemClickedCallback;

        public void Wake(DropdownRectMonobehaviour dropdownRectMono, DropdownSearchbar dropdownSearchbar, OnStringButtonClick onItemClickedCallback)
        {
            Wake(dropdownRectMono);
            this._dropdownSearchbar = dropdownSearchbar;
            this._onItemClickedCallback = onItemClickedCallback;
            // A static event, so every later window resize re-runs height calculation and layout
            // for this list.
            UserInterfaceController.OnWindowResized += OnWindowResized;
        }

        protected override void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                DropdownSearchbarItem item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DropdownSearchbarItem>(dropdownRectMono.DropdownRectItemPrefab, dropdownRectMono.ItemsContainer, false, "Item");
                item.Wake(OnProductItemClicked, _dropdownSearchbar);
                items.Add(item);
            }

            // Sizes the new rows at once instead of waiting for the next resize.
            OnWindowResized();
        }

        public int ItemCount
        {
            get { return items.Count; }
        }

        private void OnWindowResized()
        {
            // With any other behaviour type, neither heights nor layout are updated here.
            if (dropdownRectMono is DropDownSearchbarRectMonobehaviour)
            {
                (dropdownRectMono as DropDownSearchbarRectMonobehaviour).RecalculateItemHeight(items);
                this.LayoutItems();
            }
        }

        protected override void LayoutItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                DropdownSearchbarItem item = items[i];
                float itemOffsetY = GetItemOffsetY(i);
                item.RectTransform.anchoredPosition = new Vector2(item.RectTransform.anchoredPosition.x, itemOffsetY);

                // The container height is taken from the offset one slot past the last row. With
                // no items the loop does not run, and the container size is left unchanged.
                if(i == items.Count - 1) {
                    int nextindex = i + 1;
                    // For example, an offset of -300 and an anchored y of 20 give a height of -1 ×
                    // (-300 + 20) = 280.
                    dropdownRectMono.ItemsContainerSize = new Vector2(dropdownRectMono.ItemsContainerSize.x, -1f * (GetItemOffsetY(nextindex) + dropdownRectMono.RectTransform.anchoredPosition.y));
                }

                // Only the first row shows a top divider, while every row shows a bottom divider.
                item.SetDividersEnabled(i == 0, true);
            }
        }

        private void OnProductItemClicked(string productId)
        {
            _onItemClickedCallback(productId);
        }
    }
}
