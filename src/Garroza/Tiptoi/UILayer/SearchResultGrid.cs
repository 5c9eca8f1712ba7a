using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia.Attributo;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine.EventSystems;
using UnityEngine;
namespace Garroza.Tiptoi.UILayer
{
	/// <summary>
	/// This class displays the search results while the user is searching.
	/// This also controls the search result summary in the top left corner of the screen.
	/// </summary>
	public class SearchResultGrid : UIElement, IFallbackScrollable
	{
		#region API
		// ReSharper disable InconsistentNaming
		[InjectedComponent(editable: true)]
		[SerializeField] private TipToiTextMesh _summaryTextMesh;
		[InjectedComponent(editable: true)]
		[SerializeField] private LiquidGridMono _liquidGridMono;
		private ProductLiquidGrid _liquidGrid;
		private string _searchInputFieldText;
		private string _selectedCategoryFilter;
		private string _localizedSearchResultsFormat;
		
		private List<ProductLiquidGridItemData> _allSearchResults;
		private List<ProductLiquidGridItemData> _displayedSearchResults;
		private Dictionary<string, List<ProductLiquidGridItemData>> _resultDatasByCategory;
		// ReSharper restore InconsistentNaming
		#region Invoking
		private OnStringButtonClick _onProductSelectedCallback;
		private System.Action<string, InstallRequester> _onProductDownloadRequestCallback;
		#endregion
		#region Init
		public void Wake(OnStringButtonClick onProductSelectedCallback, System.Action<string, InstallRequester> onProductDownloadRequestCallback)
		{
			_allSearchResults = new List<ProductLiquidGridItemData>();
			_displayedSearchResults = new List<ProductLiquidGridItemData>();

			_resultDatasByCategory = new Dictionary<string, List<ProductLiquidGridItemData>>();

			_liquidGrid = new ProductLiquidGrid();
			_liquidGrid.Wake(_liquidGridMono, OnProductClicked, OnProductDownloadClicked);
			_onProductDownloadRequestCallback = onProductDownloadRequestCallback;

			_onProductSelectedCallback = onProductSelectedCallback;
		}

		public void Localize()
		{
			_localizedSearchResultsFormat = LocalizationManager.Instance.Get(
				"download_screen_search_full_summary"
			);
			// Must match the text the filter bar uses for its "all" button, because SelectedFilter
			// is compared against it as a string.
			AllCategoriesToken = LocalizationManager.Instance.Get(
				"product_category_all"
			);
		}
		#endregion
		#region Filtering
		/// <summary>
		/// Feeds the given <paramref name="searchResults"/> into this instance
		/// and prepares all internal data so that grouping <paramref name="searchResults"/>
		/// by their categories is as performant as possible.
		/// </summary>
		/// <param name="searchText">The search text entered by the user.
		/// This will be displayed in the search result summary</param>
		/// <param name="searchResults">The search results to feed into this instance.</param>
		public void FeedSearchResults(string searchText, List<ProductLiquidGridItemData> searchResults)
		{
			_searchInputFieldText = searchText;
			// Kept by reference, so later changes by the caller show up here.
			_allSearchResults = searchResults;
			CacheSearchResultsByCategory(searchResults);
		}

		/// <summary>
		/// Caches search results by their associated category.
		/// </summary>
		/// <remarks>
		/// If multiple products are associated to a category,
		/// they'll be cached under the same category key.
		/// </remarks>
		private void CacheSearchResultsByCategory(List<ProductLiquidGridItemData> searchResults)
		{
			_resultDatasByCategory.Clear();
			for (var i = 0; i < searchResults.Count; i++)
			{
				var searchResult = searchResults[i];
				// A product in several categories appears in each category's list.
				foreach (var category in searchResult.ProductCategories)
				{
					if (!_resultDatasByCategory.ContainsKey(category))
					{
						_resultDatasByCategory[category] = new List<ProductLiquidGridItemData>();
					}
					_resultDatasByCategory[category].Add(searchResult);
				}
			}
		}

		/// <summary>
		/// Retrieves all categories that occur in the current search results.
		/// This is basically a list of all keys of the <see cref="_resultDatasByCategory"/> map.
		/// </summary>
		/// <returns>A <see cref="List{T}"/> of <see cref="string"/>s that represent
		/// category names for which we currently have at least one search result.</returns>
		public List<string> GetOccuringCategories()
		{
			return _resultDatasByCategory.Keys.ToList();
		}
		#endregion
		#region Display Update
		public void UpdateDisplay()
		{
			if (SelectedFilter == AllCategoriesToken)
			{
				_displayedSearchResults = _allSearchResults;
			}
			else if (!string.IsNullOrEmpty(SelectedFilter) && _resultDatasByCategory.ContainsKey(SelectedFilter))
			{
				_displayedSearchResults = _resultDatasByCategory[SelectedFilter];
			}
			else
			{
				// A new empty list, so that fed or cached lists are left untouched.
				_displayedSearchResults = new List<ProductLiquidGridItemData>();
			}
			_liquidGrid.Datas = _displayedSearchResults;
			DisplaySummaryText();
		}

		public void OnShow()
		{
			_liquidGrid.OnShow();
		}

		public void OnHide()
		{
			_liquidGrid.OnHide();
		}
		#endregion
		#region Input handling
		private void OnProductClicked(string productId)
		{
			_onProductSelectedCallback(productId);
		}

		private void OnProductDownloadClicked(string productId)
		{
			_onProductDownloadRequestCallback(productId, InstallRequester.DownloadSearchResults);
		}

		public void OnFallbackScroll(PointerEventData data)
		{
			_liquidGrid.OnScroll(data);
		}
		#endregion
		#region Display
		/// <summary>
		/// Refreshes the summary text in the top left corner of the screen.
		/// </summary>
		private void DisplaySummaryText()
		{
			// The format receives the result count as {0} and the search text as {1}, e.g. 3
			// results for "zoo" with filter "Tiere" give the summary plus " in Tiere".
			var summary = string.Format(
				_localizedSearchResultsFormat,
				_displayedSearchResults.Count,
				_searchInputFieldText
			);

			if (SelectedFilter != AllCategoriesToken)
			{
				summary = $"{summary} in {SelectedFilter}";
			}
			
			_summaryTextMesh.Text = summary;
		}
		#endregion
		#endregion
		#region Getters & Setters

		public List<ProductLiquidGridItemData> AllSearchResults
		{
			get => _allSearchResults;
			set => _allSearchResults = value;
		}

		public IProductAnimatorSource ProductAnimatorSource => _liquidGrid;

		private string AllCategoriesToken { get; set; }

		public string SelectedFilter
		{
			get => _selectedCategoryFilter;
			set => _selectedCategoryFilter = value;
		}

		public System.Type ScrollingUIType => typeof(ContentScreen);

		#endregion
	}
}
