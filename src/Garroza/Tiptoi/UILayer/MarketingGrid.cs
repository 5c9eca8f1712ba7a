using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
/**
 * Represents a grid of game or audio item that reside within a scroll view and adjusts in size to the width of the screen. The grid
 * only builds visible items and implements an object pool for non-visible items. It is suitable for huge amounts of items which
 * update in a non-deterministic manner.
 */
public class MarketingGrid : UIElement, IProductAnimatorSource {

	//-----------------------------------------------------------------------------
	// Inspector-assigned Variables
	//-----------------------------------------------------------------------------
	[SerializeField,
	 InjectedAsset(editable: true)]
	private GameObject _marketingGridItemPrefab = default;

	[SerializeField,
	 InjectedComponent(editable: true)]
	private Transform _usedGridItemsContainer = default;
	[SerializeField,
	 InjectedComponent(editable: true)]
	private Transform _unusedGridItemsContainer = default;

	[SerializeField,
	 Inline,
	 Space]
	private int _preferredColumnCount;
	[SerializeField,
	 Inline]
	private float _itemsMarginX;
	[SerializeField,
	 Inline]
	private float _itemsMarginY;
	[SerializeField,
	 Inline]
	private float _itemSizeMin;
	[SerializeField,
	 Inline]
	private float _itemSizeMax;

	//-----------------------------------------------------------------------------
	// Private Variables
	//-----------------------------------------------------------------------------
	private List<MarketingGridItem> _usedItems;
	private List<MarketingGridItem> _unusedItems;
	[SerializeField,
	 Inline(false)]
	private int _columnCount;
	private float _itemSize;
	private List<MarketingGridItemData> _itemDatas;
	private Action<MarketingGridItem> _itemMainButtonClickCallback;
	private Action<MarketingGridItem> _itemSubButtonClickCallback;

	//-----------------------------------------------------------------------------
	// Initialization
	//-----------------------------------------------------------------------------
	public void Wake (Action<MarketingGridItem> itemMainButtonClickCallback, Action<MarketingGridItem> itemSubButtonClickCallback) {
		_usedItems = new List<MarketingGridItem>();
		_unusedItems = new List<MarketingGridItem>();
		_itemDatas = new List<MarketingGridItemData>();
		_itemMainButtonClickCallback = itemMainButtonClickCallback;
		_itemSubButtonClickCallback = itemSubButtonClickCallback;
	}

	//-----------------------------------------------------------------------------
	// Grid layout logic
	//-----------------------------------------------------------------------------
	private void RecalculateGrid () {
		RecalculateGridDimensions();

		CreateItemsIfNeeded();
		PoolItemsIfNeeded();
		LayoutUsedItems();

		PassDataToUsedItems();
	}

	/**
	 * Recalculates the size of the grid items as well as the column count based on the dimensions of the grid.
	 */
	private void RecalculateGridDimensions () {
		// Sizes items so the preferred column count fits the width including margins, e.g. width
		// 1000, 4 columns, margin 20 gives (1000 - 80) / 4 = 230 before clamping.
		float naiveItemSize = ((Width - (_preferredColumnCount * _itemsMarginX))) / _preferredColumnCount;
		_itemSize = Mathf.Clamp(naiveItemSize, _itemSizeMin, _itemSizeMax);
		_columnCount = CalculateColumnCount();
	}

	private int CalculateColumnCount () {
		// Adding one margin accounts for the last column needing no trailing margin, and the count
		// is capped by the number of items so few items are not spread across empty columns.
		return Mathf.FloorToInt(Mathf.Min((Width + _itemsMarginX) / ItemsMarginedWidth, _itemDatas.Count));
	}

	private void LayoutUsedItems () {
		// Centres the rows horizontally around the container's origin, offset by half an item
		// because positions refer to item centres.
		float minX = (_itemSize / 2f) - (_columnCount * ItemsMarginedWidth / 2f);
		float maxY = -_itemsMarginY;

		for (int i = 0; i < _usedItems.Count; i++) {
			// This divides by the column count, so there must be at least one column whenever
			// items are used.
			int columnIndex = i % _columnCount;
			int rowIndex = i / _columnCount;

			MarketingGridItem item = _usedItems[i];
			RectTransform rectTransform = item.transform as RectTransform;
			item.Dimensions = new Dimensions(_itemSize, _itemSize).Round();

			float x = minX + (columnIndex * ItemsMarginedWidth);
			float y = maxY - (rowIndex * ItemsMarginedHeigth);
			rectTransform.anchoredPosition = new Vector2(Mathf.Round(x), Mathf.Round(y));
			rectTransform.localScale = Vector3.one;
		}
	}

	public void OnScreenDimensionsChanged () {
		RecalculateGrid();
	}

	//-----------------------------------------------------------------------------
	// Pooling
	//-----------------------------------------------------------------------------
	/**
	 * Uses up or pools grid items based on the amount of items and column and row count.
	 */
	private void PoolItemsIfNeeded () {
		// Only as many items are used as fit the visible area, with at least one row even when the
		// height is smaller than an item.
		int desiredUsedNumber = Mathf.Min(_itemDatas.Count, NumberOfFullyVisibleColumns * NumberOfVisibleRowsWithinThreshold);
		if (desiredUsedNumber < _usedItems.Count) {
			while (desiredUsedNumber < _usedItems.Count) {
				ReleaseItem();
			}
		}
		else if (desiredUsedNumber > _usedItems.Count) {
			while (desiredUsedNumber > _usedItems.Count) {
				UtilizeItem();
			}
		}
	}

	/**
	 * Puts an unused grid item into the used items stack.
	 */
	private MarketingGridItem UtilizeItem () {
		// Items are always taken from and returned to the front of the lists, so the order of used
		// items does not follow data order across recalculations.
		MarketingGridItem unusedItem = _unusedItems[0];
		unusedItem.RectTransform.SetParent(_usedGridItemsContainer, false);

		_usedItems.Add(unusedItem);
		_unusedItems.Remove(unusedItem);

		return unusedItem;
	}

	/**
	 * Releases a used grid item into the unused items stack.
	 */
	private MarketingGridItem ReleaseItem () {
		MarketingGridItem usedItem = _usedItems[0];
		usedItem.RectTransform.SetParent(_unusedGridItemsContainer, false);

		_unusedItems.Add(usedItem);
		_usedItems.Remove(usedItem);

		return usedItem;
	}

	/**
	 * Instantiates a new grid item if the amount of items is small.
	 */
	private void CreateItemsIfNeeded () {
		// Items are created up to the full data count and never destroyed, so the instantiated
		// count only grows with the largest data set seen.
		while (TotalItemCount < _itemDatas.Count) {
			CreateItem();
		}
	}

	/**
	 * Instnatiates a new grid item and adds it to the unused items stack.
	 */
	private MarketingGridItem CreateItem () {
		// New items start in the unused container and only move to the used container through
		// pooling.
		MarketingGridItem newItem = GameObjectUtils.InstantiateFromPrefabAndGetComponent<MarketingGridItem>(_marketingGridItemPrefab, _unusedGridItemsContainer, usePrototypeName: true, "GridItem");
		_unusedItems.Add(newItem);
		// The maximum item size is passed as the original dimensions, which is the reference for
		// the item's text scaling.
		newItem.Wake(new Dimensions(_itemSizeMax, _itemSizeMax), _itemMainButtonClickCallback, _itemSubButtonClickCallback);

		return newItem;
	}

	/**
	 * Properly passes data to the used items stack.
	 */
	private void PassDataToUsedItems () {
		for (int i = 0; i < _usedItems.Count; i++) {
			MarketingGridItem item = _usedItems[i];
			// Used items are bound to the first data entries by index, so only the leading entries
			// are ever displayed.
			item.Data = _itemDatas[i];
			item.UpdateAppearance();
		}
	}

	//-----------------------------------------------------------------------------
	// Properties
	//-----------------------------------------------------------------------------
	/**
	 * Returns the total number of used and unused items. This is the amount of gameobjects that have been instantiated so far.
	 */
	private int TotalItemCount {
		get { return _usedItems.Count + _unusedItems.Count; }
	}

	/**
	 * The number of columns we can display in the width with our marginY.
	 */
	private int NumberOfFullyVisibleColumns {
		get { return (int) (Width / ItemsMarginedHeigth); }
	}

	/**
	 * The number of rows we can display with our marginY within the visible Height.
	 */
	private int NumberOfFullyVisibleRows {
		get { return (int) (Height / ItemsMarginedHeigth); }
	}

	private int NumberOfVisibleRowsWithinThreshold {
		get { return Mathf.Max(1, NumberOfFullyVisibleRows); }
	}

	/**
	 * Returns the width of a grid item including the horizontal margin.
	 */
	private float ItemsMarginedWidth {
		get { return _itemSize + _itemsMarginX; }
	}

	/**
	 * Returns the height of a grid item including the vertical margin.
	 */
	private float ItemsMarginedHeigth {
		get { return _itemSize + _itemsMarginY; }
	}

	public List<MarketingGridItemData> ItemDatas {
		get { return _itemDatas; }
		set {
			_itemDatas = value;
			// Assigning a new list rebuilds the whole grid immediately; modifying the returned
			// list in place does not.
			RecalculateGrid();
		}
	}
	
	public RectTransform GetProductAnimatorSource (Product product) {
		// Returns null when no used item shows the product.
		MarketingGridItem item = _usedItems.Where(x => x.Data.Product.IsPresent && x.Data.Product.Get().Id == product.Id).FirstOrDefault();
		return item != null ? item.transform as RectTransform : null;
	}

	public RectTransform GetLicenseAnimatorSource (AudioContentLicense license) { return null; }
}
}
