/*
 * Virtualized, pooled grid of square tiles inside a ScrollRect. Only enough tiles for the visible
 * rows plus one spare row are kept, and scrolling moves whole rows of tiles from one end of the
 * pool to the other and refeeds them with the matching slice of data. Layout settings and UI
 * references come from a LiquidGridMono, and subclasses create the concrete tiles in CreateItem.
 * The call order is Wake, then OnShow to subscribe to resize and scroll events and build the grid,
 * and OnHide to unsubscribe. Assigning Datas either rebuilds the grid or refeeds the visible
 * tiles.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Utilito.Utils;
using Scrollbar = UnityEngine.UI.Scrollbar;

namespace Garroza.Tiptoi.UILayer
{
    public class LiquidGrid<T, U> where T : LiquidGridItem where U : LiquidGridItemData
    {
        /// <summary>
        /// Tiles parented to the scroll content, kept in row-major order matching their on-screen
        /// positions; FeedDatasToItems relies on that order.
        /// </summary>
        protected List<T> usedItems;
        /// <summary>
        /// Pooled tiles parked under UnusedItemsContainer; CreateItem adds new tiles here.
        /// </summary>
        protected List<T> storedItems;
        protected LiquidGridMono liquidGridMono;

        float _currentItemSize;
        int _currentColumnCount;
        int _currentRowCount;

        protected List<U> datas;
        /// <summary>
        /// Index of the first data row shown, derived from the content's vertical scroll offset.
        /// </summary>
        int _dataIndex;

        float _lastPosition;
        float _totalDelta;

        /// <summary>
        /// Largest allowed content y offset; 0 when all rows fit.
        /// </summary>
        float _maxScrollPosition;

        /// <summary>
        /// Count of the last assigned list, used by the Datas setter to choose between rebuild and
        /// refeed.
        /// </summary>
        int _dataCount;

        public void Wake(LiquidGridMono cLiquidGridMono)
        {
            usedItems = new List<T>();
            storedItems = new List<T>();
            datas = new List<U>();
            liquidGridMono = cLiquidGridMono;
        }

        public void OnShow()
        {
            UserInterfaceController.OnWindowResized += OnScreenDimensionsChanged;
            ScrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
            ScrollBar.onValueChanged.AddListener(OnScrollBarValueChanged);

            // Builds the grid immediately for the current size.
            OnScreenDimensionsChanged();
        }

        public void OnHide()
        {
            UserInterfaceController.OnWindowResized -= OnScreenDimensionsChanged;
            ScrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
            ScrollBar.onValueChanged.RemoveListener(OnScrollBarValueChanged);
        }

        /// <summary>
        /// Full rebuild where each step reads results of the ones before it: sizes and counts, then
        /// the scrollbar, then the pool size, then positions, then data from row 0.
        /// </summary>
        public void OnScreenDimensionsChanged()
        {
            RecalculateGrid();
            RecalculateScrollbar();
            PoolItems();
            LayoutItems();
            UpdateContentBackground();
            FeedDatasToItems();
        }

        private void RecalculateGrid()
        {
            // Example: Width 1000, 4 preferred columns and margin 20 give (1000 - 80) / 4 = 230,
            // which is then clamped into [ItemSizeMin, ItemSizeMax], so a max of 200 yields 200.
            float cItemSize = (Width - PreferredColumnCount * ItemsMarginX) / PreferredColumnCount;
            if (cItemSize < ItemSizeMin)
            {
                cItemSize = ItemSizeMin;
            }
            if (cItemSize > ItemSizeMax)
            {
                cItemSize = ItemSizeMax;
            }

            _currentItemSize = cItemSize;

            _currentColumnCount = CalculateColumnCount();
            _currentRowCount = CalculateRowCount();

            CalculateScrollingProperties();

            // Scrolls back to the top and restarts data at row 0, so any rebuild loses the scroll
            // position.
            ScrollRect.content.anchoredPosition = new Vector2(ScrollRect.content.anchoredPosition.x, 0);
            _dataIndex = 0;
        }

        private void CalculateScrollingProperties()
        {
            // Content height beyond the viewport: 10 items in 4 columns with 200 px tiles and 20
            // px margins give ceil(2.5) = 3 rows × 220 = 660, minus Height 600, plus 20, which is
            // 80.
            float maxScrollPosition = Mathf.Ceil((float)datas.Count / _currentColumnCount)
                    * ItemsMarginedHeigth - Height + ItemsMarginY;

            _maxScrollPosition = Mathf.Max(maxScrollPosition, 0);
        }

        private int CalculateColumnCount()
        {
            // Columns that fit with one margin each, capped at the data count: (1000 + 20) / 220 =
            // 4.6 floors to 4, while 3 items give 3.
            return (int)Mathf.Floor(Mathf.Min(((Width + ItemsMarginX) / ItemsMarginedWidth), datas.Count) );
        }

        private int CalculateRowCount()
        {
            // Rows that fit plus one spare, so partial rows at both edges are covered while
            // scrolling: Height 600 / 220 = 2.7 ceils to 3, plus 1 gives 4.
            int rowCount = (int)(Mathf.Ceil(Height / ItemsMarginedHeigth)) + 1;
            return rowCount;
        }

        private void LayoutItems()
        {
            // Spreads the columns around the content's x anchor: 200 px tiles in 4 columns of 220
            // sit at 100 - 440 = -340, then -120, 100 and 320.
            float startXPosition = _currentItemSize / 2 - _currentColumnCount * ItemsMarginedWidth / 2;
            // First row y: with 220 per tile and margin 20 this is -110 - 20 = -130, and each
            // further row is 220 lower.
            float startYPosition = -ItemsMarginedWidth / 2 - ItemsMarginY;

            for (int i = 0; i < usedItems.Count; i++)
            {
                int columnIndex = i % _currentColumnCount;
                int rowIndex = i / _currentColumnCount;

                T currentItem = usedItems[i];
                RectTransform currentItemRectTransform = currentItem.gameObject.transform as RectTransform;

                currentItem.Dimensions = new Dimensions(_currentItemSize, _currentItemSize).Round();

                float xPosition = startXPosition + columnIndex * ItemsMarginedWidth;
                // Positions and sizes are rounded to whole units.
                float roundedXPosition = Mathf.Round(xPosition);
                float yPosition = startYPosition - rowIndex * ItemsMarginedHeigth;
                float roundedYPosition = Mathf.Round(yPosition);
                currentItemRectTransform.anchoredPosition = new Vector2(roundedXPosition, roundedYPosition);
                currentItemRectTransform.localScale = Vector3.one;
            }
        }

        void UpdateContentBackground()
        {
            // The background is sized to the viewport and moved to the ScrollRect's position so it
            // stays put while the content scrolls; OnScrollRectValueChanged repeats this on every
            // scroll.
            ScrollRectContentBackground.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);
            ScrollRectContentBackground.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Width);
            ScrollRectContentBackground.position = ScrollRect.transform.position;
        }

        float ItemsMarginedWidth
        {
            get
            {
                return _currentItemSize + ItemsMarginX;
            }
        }

        float ItemsMarginedHeigth
        {
            get
            {
                return _currentItemSize + ItemsMarginY;
            }
        }

        private void PoolItems()
        {
            // Example: 4 columns × 4 rows want 16 tiles, but only 10 data items give 10.
            int numberOfVisibleItems = Mathf.Max(0, _currentColumnCount * _currentRowCount );
            int itemCount = Mathf.Min(datas.Count, numberOfVisibleItems);
            int prefetchedCount = usedItems.Count + storedItems.Count;

            if (itemCount > prefetchedCount)
            {
                // Subclass CreateItem must add each new tile to storedItems, because the transfer
                // loop below takes tiles from there.
                for (int i = prefetchedCount; i < itemCount; i++)
                {
                    CreateItem(i);
                }
            }
            else
            {
                // Surplus tiles are taken from the front of usedItems and parked.
                while (usedItems.Count > itemCount)
                {
                    T pickedUpItem = usedItems[0];
                    pickedUpItem.RectTransform.SetParent(UnusedItemsContainer);
                    storedItems.Add(pickedUpItem);
                    usedItems.Remove(pickedUpItem);
                }
            }

            while (usedItems.Count < itemCount)
            {
                T pickedUpItem = storedItems[0];
                pickedUpItem.RectTransform.SetParent(ScrollRect.content);
                usedItems.Add(pickedUpItem);
                storedItems.Remove(pickedUpItem);
            }
        }

        protected virtual void CreateItem(int itemIndex){}

        private void OnScrollRectValueChanged(Vector2 normalizedPosition)
        {
            RectTransform contentRectTransform = ScrollRect.content;
            UpdateContentBackground();
            UpdateScrollbar();

            // Out-of-range offsets are clamped back to 0 or _maxScrollPosition, and the event ends
            // there without changing rows.
            if (contentRectTransform.anchoredPosition.y < 0)
            {
                contentRectTransform.anchoredPosition = new Vector2(ScrollRect.content.anchoredPosition.x, 0);
                return;
            }
            else if (contentRectTransform.anchoredPosition.y > _maxScrollPosition)
            {
                contentRectTransform.anchoredPosition = new Vector2(ScrollRect.content.anchoredPosition.x, _maxScrollPosition);
                return;
            }

            _totalDelta += _lastPosition - contentRectTransform.anchoredPosition.y;
            _lastPosition = contentRectTransform.anchoredPosition.y;

            if (_totalDelta > 0)
            {
                _totalDelta -= ItemsMarginedHeigth;
            }
            if (_totalDelta < -ItemsMarginedHeigth)
            {
                _totalDelta += ItemsMarginedHeigth;
            }

            int oldDataIdex = _dataIndex;
            // Row index from the offset: y 450 at 220 per row gives floor(2.05) = 2, so data
            // starts at row 2.
            _dataIndex = (int)Mathf.Floor(ScrollRect.content.anchoredPosition.y / ItemsMarginedHeigth);

            if (oldDataIdex != _dataIndex)
            {
                ShiftRows(oldDataIdex);
            }
        }

        private void ShiftRows(int oldDataIndex)
        {
            // Each loop step moves one row; the counter stops the loop after 101 row moves and
            // logs an error.
            int safeCount = 0;
            while (oldDataIndex != _dataIndex)
            {
                if (oldDataIndex < _dataIndex)
                {
                    // Scrolling down: the top row moves to the bottom.
                    ShiftFirstRowToLast();
                    oldDataIndex++;
                }
                else if (oldDataIndex > _dataIndex)
                {
                    ShiftLastRowToFirst();
                    oldDataIndex--;
                }

                safeCount++;
                if (safeCount > 100)
                {
                    Debug.LogError("While loop was busted!");
                    break;
                }
            }

            if (oldDataIndex != _dataIndex)
            {
                // Long jumps place the tiles directly at the new first row; usedItems stays in row order.
                LayoutItems();
                foreach (T item in usedItems)
                {
                    item.AnchoredPosition = new Vector2(item.AnchoredPosition.x, item.AnchoredPosition.y - _dataIndex * ItemsMarginedHeigth);
                }
            }

            FeedDatasToItems();
        }

        private void ShiftLastRowToFirst()
        {
            for (int i = 0; i < _currentColumnCount; i++)
            {
                T item = usedItems[usedItems.Count - 1];
                // Moves the tile up by the whole pool height (4 rows × 220 = 880) and reinserts it
                // at the front; taking from the end one column at a time keeps usedItems in
                // row-major order.
                item.AnchoredPosition = new Vector2(item.AnchoredPosition.x, item.AnchoredPosition.y + _currentRowCount * ItemsMarginedHeigth);
                usedItems.Remove(item);
                usedItems.Insert(0, item);
            }
        }

        private void ShiftFirstRowToLast()
        {
            for (int i = 0; i < _currentColumnCount; i++)
            {
                T item = usedItems[0];
                // Moves the tile down by rows × margined height (880 for 4 rows of 220) and
                // appends it, keeping row-major order.
                item.AnchoredPosition = new Vector2(item.AnchoredPosition.x, item.AnchoredPosition.y - _currentRowCount * ItemsMarginedHeigth);
                usedItems.Remove(item);
                usedItems.Add(item);
            }
        }

        private void RecalculateScrollbar()
        {
            // Thumb size is one over the pooled row count, so 4 rows give 0.25; the bar is hidden
            // when there is nothing to scroll.
            ScrollBar.size = 1.0f / _currentRowCount;
            ScrollBar.gameObject.SetActive(_maxScrollPosition > 0);
            UpdateScrollbar();
        }

        private void OnScrollBarValueChanged(float newValue)
        {
            // Maps the bar's 0 to 1 value onto the offset: 0.5 with a max of 80 puts the content
            // at y 40.
            ScrollRect.content.anchoredPosition = new Vector2(ScrollRect.content.anchoredPosition.x, newValue * _maxScrollPosition);
        }

        private void UpdateScrollbar()
        {
            if (_maxScrollPosition > 0)
            {
                // Inverse of OnScrollBarValueChanged; the zero branch avoids dividing by an empty
                // range.
                ScrollBar.value = ScrollRect.content.anchoredPosition.y / _maxScrollPosition;
            }
            else
            {
                ScrollBar.value = 0;
            }
        }

        public List<U> Datas
        {
            set
            {
                // A changed count rebuilds the grid and scrolls to the top, while the same count
                // only refeeds the visible tiles and keeps the position. Because _dataCount starts
                // at 0, an empty first list triggers no rebuild.
                bool refreshDisplay = value.Count != _dataCount;
                datas = value;
                _dataCount = value.Count;

                if (refreshDisplay)
                {
                    OnScreenDimensionsChanged();
                }
                else
                {
                    FeedDatasToItems();
                }
            }
        }

        private void FeedDatasToItems()
        {
            for (int i = 0; i < usedItems.Count; i++)
            {
                // Tile i shows item firstRow × columns + i, so row 2 with 4 columns puts item 13
                // on tile 5; tiles past the end of the data are deactivated.
                int currentDataIndex = _dataIndex * _currentColumnCount + i;
                if (currentDataIndex < datas.Count)
                {
                    usedItems[i].Active = true;
                    usedItems[i].Feed(datas[currentDataIndex]);
                }
                else
                {
                    usedItems[i].Active = false;
                }
            }
        }

        public void OnScroll(PointerEventData data)
        {
            // Lets callers forward wheel or trackpad scroll data to the ScrollRect.
            ScrollRect.OnScroll(data);
        }

        /// <summary>
        /// Width and Height delegate to the LiquidGridMono; the setters write straight through to
        /// it.
        /// </summary>
        protected float Width
        {
            get
            {
                return liquidGridMono.Width;
            }
            set
            {
                liquidGridMono.Width = value;
            }
        }

        protected float Height
        {
            get
            {
                return liquidGridMono.Height;
            }
            set
            {
                liquidGridMono.Height = value;
            }
        }

        protected int PreferredColumnCount
        {
            get
            {
                return liquidGridMono.PreferredColumnCount;
            }
        }

        protected float ItemsMarginX
        {
            get
            {
                return liquidGridMono.ItemsMarginX;
            }
        }

        protected float ItemsMarginY
        {
            get
            {
                return liquidGridMono.ItemsMarginY;
            }
        }

        protected float ItemSizeMin
        {
            get
            {
                return liquidGridMono.ItemSizeMin;
            }
        }

        protected float ItemSizeMax
        {
            get
            {
                return liquidGridMono.ItemSizeMax;
            }
        }

        protected GameObject ItemPrefab
        {
            get
            {
                return liquidGridMono.ItemPrefab;
            }
        }

        protected Transform UnusedItemsContainer
        {
            get
            {
                return liquidGridMono.UnusedItemsContainer;
            }
        }

        protected ScrollRect ScrollRect
        {
            get
            {
                return liquidGridMono.ScrollRect;
            }
        }

        protected Scrollbar ScrollBar
        {
            get
            {
                return liquidGridMono.ScrollBar;
            }
        }

        protected RectTransform ScrollRectContentBackground
        {
            get
            {
                return liquidGridMono.ScrollRectContentBackground;
            }
        }
    }
}
