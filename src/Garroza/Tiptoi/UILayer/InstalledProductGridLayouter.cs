/*
 * Lays out product tiles in a grid sized from a preferred column count. Wake takes the mono and
 * three item callbacks, and CreateItem hands them to every new item. RecalculateGrid picks an item
 * width and the column and row counts. LayoutItems then places each used item row by row and sets
 * the container height. Localize reaches both used and stored items.
 */
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    public class InstalledProductGridLayouter : GridLayouter<InstalledProductGridLayouterItem, InstalledProductGridLayouterItemData>
    {
        private Action<InstalledProductGridLayouterItem> _onDeleteFromPenInputCallback;
        private Action<InstalledProductGridLayouterItem> _onDeleteFromPCInputCallback;
        private Action<InstalledProductGridLayouterItem> _onInstallInputCallback;

        public void Wake(GridLayouterMono cGridLayouterMono, Action<InstalledProductGridLayouterItem> onDeleteFromPenInputCallback, Action<InstalledProductGridLayouterItem> onDeleteFromPCInputCallback, Action<InstalledProductGridLayouterItem> onInstallPenInputCallback)
        {
            Wake(cGridLayouterMono);

            _onDeleteFromPenInputCallback = onDeleteFromPenInputCallback;
            _onDeleteFromPCInputCallback = onDeleteFromPCInputCallback;
            _onInstallInputCallback = onInstallPenInputCallback;
        }

        protected override void RecalculateGrid()
        {
            // This is the width left after one X margin per column, split over the columns. For
            // example, width 1000, 4 columns and margin 20 give (1000 - 80) / 4 = 230, which the
            // next line clamps into the item size range.
            float preferredColumnItemWidth = (Width - PreferredColumnCount * ItemsMarginX) / PreferredColumnCount;
            currentItemWidth = Mathf.Clamp(preferredColumnItemWidth, ItemSizeMin, ItemSizeMax);

            // Column and row counts come from the base calculations, run after currentItemWidth is
            // set.
            currentColumnCount = CalculateColumnCount();
            currentRowCount = CalculateRowCount();
        }

        protected override void LayoutItems()
        {
            // Each x starts half an item width in, then steps by the margined width per column.
            float xMarginHalf = currentItemWidth / 2;
            float offsetY = 0;

            for (int i = 0; i < usedItems.Count; i++)
            {
                // Items fill rows left to right; with 3 columns, index 4 lands in column 1 of row
                // 1.
                int columnIndex = i % currentColumnCount;
                int rowIndex = i / currentColumnCount;
                
                InstalledProductGridLayouterItem item = usedItems[i];
                RectTransform itemTransform = (item.transform as RectTransform);
                
                item.Dimensions = new Dimensions(currentItemWidth, currentItemWidth).Round();

                float xPos = xMarginHalf + (columnIndex * ItemsMarginedWidth);
                float yPos = offsetY - (rowIndex * ItemsMarginedHeigth);
                
                itemTransform.anchoredPosition = new Vector2(Mathf.Round(xPos), Mathf.Round(yPos));
                itemTransform.localScale = Vector3.one;
            }

            // Height is rows times margined height minus one trailing Y margin; Max keeps it at 0
            // when there are no rows.
            gridLayouterMono.RectTransform.sizeDelta = gridLayouterMono.RectTransform.sizeDelta.CloneAndSetY(Mathf.Max(0, currentRowCount * ItemsMarginedHeigth - ItemsMarginY));
        }

        protected override void CreateItem(int itemIndex)
        {
            // New items are parked in the unused container and named with their index.
            InstalledProductGridLayouterItem item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<InstalledProductGridLayouterItem>(ItemPrefab, UnusedItemsContainer, false, "InstalledProductItem" + itemIndex);
            item.Wake(_onDeleteFromPenInputCallback, _onDeleteFromPCInputCallback, _onInstallInputCallback, new Dimensions(ItemSizeMax, ItemSizeMin));
            item.Localize();
            storedItems.Add(item);
        }

        public virtual void Localize()
        {
            // Stored items are localized too, so pooled items show current text when used again.
            foreach (InstalledProductGridLayouterItem item in usedItems)
            {
                item.Localize();
            }

            foreach (InstalledProductGridLayouterItem item in storedItems)
            {
                item.Localize();
            }
        }

        #region Properties
        public Vector2 AnchoredPosition { get { return gridLayouterMono.AnchoredPosition; } set { gridLayouterMono.AnchoredPosition = value; } }
        public Rect Rect { get { return gridLayouterMono.RectTransform.rect; } }
        public float ItemSizeMin { get { return gridLayouterMono.ItemSizeMin; } }
        public float ItemSizeMax { get { return gridLayouterMono.ItemSizeMax; } }
        public int PreferredColumnCount { get { return gridLayouterMono.PreferredColumnCount; } }
        #endregion
    }
}
