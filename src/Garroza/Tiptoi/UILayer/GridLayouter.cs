/*
 * Lays out a pool of item instances in a square-celled grid and feeds them data. Recalculate, run
 * on Wake, on a new Datas list and on screen-size changes, works in a fixed order. It first
 * derives the cell width and the column and row counts, then grows or shrinks the pool so that
 * exactly rows times columns items are in use, then positions them and sizes the content. Only
 * after that does it hand each used item its data, deactivating the cells of a partly filled last
 * row. All sizes, margins, the prefab and the containers come from the GridLayouterMono given to
 * Wake.
 */
using SolbeVan.Fenvitia.Utilito.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;

namespace Garroza.Tiptoi.UILayer
{
    public class GridLayouter<T, U> where T : GridLayouterItem where U : GridLayouterItemData
    {
        /// <summary>
        /// usedItems are parented under UsedItemsContainer and laid out; storedItems wait under
        /// UnusedItemsContainer. Every created item sits in exactly one of the two lists.
        /// </summary>
        protected List<U> datas;
        protected List<T> usedItems;
        protected List<T> storedItems;

        protected GridLayouterMono gridLayouterMono;

        protected float currentItemWidth;
        protected int currentColumnCount;
        protected int currentRowCount;

        #region Initialization-Deinitialization

        public void Wake(GridLayouterMono cGridLayouterMono)
        {
            datas = new List<U>();
            usedItems = new List<T>();
            storedItems = new List<T>();

            gridLayouterMono = cGridLayouterMono;
            // The lists must exist before this call; with an empty data list the row count is 0,
            // so no items are created yet.
            Recalculate();
        }

        #endregion // Initialization-Deinitialization

        #region Update

        public void OnScreenDimensionsChanged()
        {
            Recalculate();
        }

        /// <summary>
        /// The order matters: pooling needs the counts, LayoutItems indexes usedItems by row and
        /// column, so the pool must already hold rows times columns items, and feeding comes last
        /// so every used item gets its data or is cleared.
        /// </summary>
        private void Recalculate()
        {
            RecalculateGrid();
            PoolItems();
            LayoutItems();
            UpdateContentBackground();
            FeedDatasToItems();
        }

        protected virtual void RecalculateGrid()
        {
            // Cells are square, with the width of the prefab's RectTransform used for both sides.
            currentItemWidth = gridLayouterMono.ItemPrefab.GetComponent<RectTransform>().rect.width;
            currentColumnCount = CalculateColumnCount();
            currentRowCount = CalculateRowCount();
        }

        protected virtual int CalculateColumnCount()
        {
            // Example: Width 1000, item width 200 and margin 20 give 1000 / 220 = 4.54, floored to
            // 4 columns; the margin after the last column counts too.
            return (int)Mathf.Floor(Width / (currentItemWidth + ItemsMarginX));
        }

        protected virtual int CalculateRowCount()
        {
            // Example: 10 datas in 4 columns give 2.5, rounded up to 3 rows, so the last row has 2
            // empty cells.
            return Mathf.CeilToInt((float)datas.Count / (float)currentColumnCount);
        }

        protected virtual void LayoutItems()
        {
            float rowStartPositionX = 0;
            float rowStartPositionY = 0;

            for (int r = 0; r < currentRowCount; r++)
            {
                for (int c = 0; c < currentColumnCount; c++)
                {
                    T item = usedItems[r * currentColumnCount + c];
                    RectTransform itemRectTransform = item.gameObject.transform as RectTransform;

                    item.Dimensions = new Dimensions(currentItemWidth, currentItemWidth).Round();
                    // Positions run right and downward from the top-left, one cell plus margin
                    // apart; with width 200 and margins 20, the cell in row 1, column 2 sits at
                    // (440, -220).
                    float x = rowStartPositionX + c * ItemsMarginedWidth;
                    float y = rowStartPositionY - r * ItemsMarginedHeigth;
                    itemRectTransform.anchoredPosition = new Vector2(Mathf.Round(x), Mathf.Round(y));
                    itemRectTransform.localScale = Vector3.one; // Needed due to RectTransformFitter
                }
            }
            // The content height is all rows with their margins minus the trailing vertical
            // margin, never negative: 3 rows of 220 give 660 - 20 = 640.
            gridLayouterMono.RectTransform.sizeDelta = gridLayouterMono.RectTransform.sizeDelta.CloneAndSetY(Mathf.Max(0, (currentRowCount * ItemsMarginedHeigth) - ItemsMarginY));
        }

        private void UpdateContentBackground()
        {
            ScrollRectContentBackground.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);
            ScrollRectContentBackground.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
        }

        protected float ItemsMarginedWidth
        {
            get => currentItemWidth + ItemsMarginX;
        }

        protected float ItemsMarginedHeigth
        {
            get => currentItemWidth + ItemsMarginY;
        }

        #endregion // Update

        #region Pooling

        private void PoolItems()
        {
            // Example: 3 rows by 4 columns need 12 items; with 8 used and none stored, items 8 to
            // 11 are created into the stored list and then moved into use.
            int itemCount = Mathf.Max(0, (currentRowCount * currentColumnCount));
            int storedAndUsedItemsCount = usedItems.Count + storedItems.Count;

            if (itemCount > storedAndUsedItemsCount)
            {
                for (int i = storedAndUsedItemsCount; i < itemCount; i++)
                {
                    CreateItem(i);
                }
            }

            // Surplus items are taken from the front of the used list, cleared and reparented into
            // the pool; their order does not matter, since FeedDatasToItems reassigns data by
            // index afterwards.
            while (usedItems.Count > itemCount)
            {
                T item = usedItems[0];
                item.OnUnused();
                item.RectTransform.SetParent(UnusedItemsContainer);
                storedItems.Add(item);
                usedItems.Remove(item);
            }

            while (usedItems.Count < itemCount)
            {
                // After the creation step, the stored list always holds enough items for this
                // loop.
                T item = storedItems[0];
                item.transform.SetParent(UsedItemsContainer);
                usedItems.Add(item);
                storedItems.Remove(item);
            }
        }

        protected virtual void CreateItem(int itemIndex)
        {
            // New items start inactive in the pool under UnusedItemsContainer and are named
            // GridItem plus their index.
            T item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<T>(ItemPrefab, UnusedItemsContainer, false, "GridItem" + itemIndex);
            item.Wake();
            storedItems.Add(item);
        }

        #endregion // Pooling

        #region Proccessing

        private void FeedDatasToItems()
        {
            for (int i = 0; i < usedItems.Count; i++)
            {
                if (i < datas.Count)
                {
                    usedItems[i].Feed(datas[i]);
                    usedItems[i].Active = true;
                }
                else
                {
                    usedItems[i].OnUnused();
                    usedItems[i].Active = false;
                }
            }
        }

        #endregion // Proccessing

        #region Getters-Setters

        public List<T> UsedItems { get => usedItems; }
        /// <summary>
        /// The given list is kept as is and the grid is rebuilt once; later changes to that list
        /// are not laid out until Recalculate runs again.
        /// </summary>
        public List<U> Datas { get => datas; set { datas = value; Recalculate(); } }

        protected float Width { get => gridLayouterMono.Width; set => gridLayouterMono.Width = value; }
        protected float Height { get => gridLayouterMono.Height; set => gridLayouterMono.Height = value; }
        protected float ItemsMarginX { get => gridLayouterMono.ItemsMarginX; }
        protected float ItemsMarginY { get => gridLayouterMono.ItemsMarginY; }
        protected int CurrentColumnCount { get => currentColumnCount; }
        protected int CurrentRowCount { get => currentRowCount; }
        protected GameObject ItemPrefab { get => gridLayouterMono.ItemPrefab; }
        protected Transform UsedItemsContainer { get => gridLayouterMono.UsedItemsContainer; }
        protected Transform UnusedItemsContainer { get => gridLayouterMono.UnusedItemsContainer; }
        protected RectTransform ScrollRectContentBackground { get => gridLayouterMono.ScrollRectContentBackground; }

        #endregion // Getters-Setters

    }
}
