/*
 * Builds the audio catalog screen from a search bar, a category filter bar, age and sort dropdowns
 * and a product panel. An AudioScreenFilterer holds the current base product list, either the
 * whole catalog or a full-search result. Every filter or sort change calls UpdateProductPanel,
 * which filters that list and then greys out categories that have no matching products.
 * InstantiateChildren, Wake and Localize must run in that order: Wake hands callbacks to the child
 * widgets, and Localize fills the filter bar's static tokens before passing them to the filterer.
 * Show resets the filters and subscribes to window resizes, and Hide removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
  public class AudioScreen : ContentScreen, IDropdownSearchbarEventHandler {
    #region constants / types

    #endregion

    #region fields

    // injected dependencies
    [SerializeField, InjectedComponent]
    private Transform _searchbarContainer;
    [SerializeField, InjectedComponent]
    private Transform _filterbarContainer;
    [SerializeField, InjectedComponent]
    private Transform _productPanelContainer;
    [SerializeField, InjectedComponent]
    private Transform _sortDropdownContainer;
    [SerializeField, InjectedComponent]
    private Transform _ageDropdownContainer;

    [SerializeField, InjectedAsset, Space]
    private GameObject _searchbarPrefab;
    [SerializeField, InjectedAsset]
    private GameObject _filterbarPrefab;
    [SerializeField, InjectedAsset]
    private GameObject _productPanelPrefab;
    [SerializeField, InjectedAsset]
    private GameObject _sortDropdownPrefab;
    [SerializeField, InjectedAsset]
    private GameObject _ageDropdownPrefab;

    [SerializeField, InjectedComponent, Space]
    private RectTransform _headerRegion;

    // inlined constants
    [SerializeField, Inline]
    private float _headerMaxWidth;

    // state
    private ISearchEngineAccess _searchEngineAccess;

    /// <summary>
    /// Holds the base list that the category, age and sort filters are applied to.
    /// </summary>
    private AudioScreenFilterer _filterer;

    private DropdownSearchbar _searchbar;
    private AudioFilterbar _filterbar;
    private ProductPanel _productPanel;
    private AgeDropdown _ageDropdown;
    private SortDropdown _sortDropdown;

    /// <summary>
    /// Horizontal offset of the header region's upper corner as read in Wake; CapHeaderWidth adds
    /// it back each time it narrows the header.
    /// </summary>
    private float _headerRegionStartOffsetMaxY;

    /// <summary>
    /// Tells OnProductClicked whether the panel shows a search result or the full catalog, which
    /// picks the tracking method.
    /// </summary>
    private bool _isSearchResult;

    #endregion

    #region props

    public override ContentScreenKind ScreenKind => ContentScreenKind.Audio;

    public IProductAnimatorSource ProductAnimatorSource => _productPanel.ProductAnimatorSource;

    private List<AudioContentLicense> Licenses {
      get {
        // Without current licenses an empty list is used, so the "bought" filter then matches
        // nothing.
        return TiptoiServices.CurrentLicenses.IsPresent ? TiptoiServices.CurrentLicenses.Get() : new List<AudioContentLicense>();
      }
    }

    #endregion

    #region constructors

    #endregion

    #region methods

    #region ContentScreen
    public override void InstantiateChildren() {
      _searchbar = _searchbarPrefab.InstantiateFromPrefabAndGetComponent<DropdownSearchbar>(_searchbarContainer, name: "DropdownSearchbar");
      _filterbar = _filterbarPrefab.InstantiateFromPrefabAndGetComponent<AudioFilterbar>(_filterbarContainer, name: "AudioFilterbar");
      _productPanel = _productPanelPrefab.InstantiateFromPrefabAndGetComponent<ProductPanel>(_productPanelContainer, name: "ProductPanel");
      _ageDropdown = _ageDropdownPrefab.InstantiateFromPrefabAndGetComponent<AgeDropdown>(_ageDropdownContainer, name: "AgeDropdown");
      _sortDropdown = _sortDropdownPrefab.InstantiateFromPrefabAndGetComponent<SortDropdown>(_sortDropdownContainer, name: "SortDropdown");

      // Created here rather than in Wake so it exists before Localize calls DefineTokens on it.
      _filterer = new AudioScreenFilterer();
    }

    public void Wake(ISearchEngineAccess searchEngineAccess) {
      base.Wake();

      _searchEngineAccess = searchEngineAccess;

      // Catalog changes rebuild the filter bar, and they also refresh the product list if the
      // screen is visible.
      CatalogManager.OnCatalogUpdate += OnUpdateCatalog;

      _headerRegionStartOffsetMaxY = _headerRegion.offsetMax.x;

      WakeChildren();
    }

    private void WakeChildren() {
      _searchbar.Wake(this);
      _filterbar.Wake(OnCategorySelected);
      _productPanel.Wake(OnProductClicked, OnProductInstallRequest);
      _ageDropdown.Wake(OnAgeFilterSelected);
      _sortDropdown.Wake(OnSortingSelected);
    }

    public override void Localize() {
      _searchbar.InputFieldPlaceholder = Localizer.Get("audio_screen_search_placeholder");
      // The filter bar must be localized before DefineTokens below, since that call reads the
      // static tokens this step sets.
      _filterbar.Localize();
      _searchbar.Localize();
      _ageDropdown.Localize();
      _sortDropdown.Localize();

      // Passing -1 as the all-ages token means an age value of -1 disables the age filter.
      _filterer.DefineTokens(AudioFilterbar.CategoryAllToken, AudioFilterbar.CategoryBoughtToken, SeriesDropdown.AllSeriesToken, -1);
    }

    public override void Show() {
      base.Show();

      // Filters are reset before the catalog is loaded so that the first display uses the default
      // category, age and sort.
      ResetFilters();
      DisplayAllProducts();

      _productPanel.OnShow();
      _searchbar.ClearSearchbar(false);
      // Subscribed on Show and removed on Hide, so only a visible screen reacts to resizes.
      UserInterfaceController.OnWindowResized += UpdateLayout;
      UpdateLayout();
    }

    public override void Hide() {
      base.Hide();
      _productPanel.OnHide();
      UserInterfaceController.OnWindowResized -= UpdateLayout;
    }
    #endregion

    /// <summary>
    /// Resets the base list to the whole catalog and switches off the search bar's reset button.
    /// </summary>
    private void DisplayAllProducts() {
      _filterer.UniversalSet = CatalogManager.Instance.Accessor.GetAudios();
      _searchbar.ResetButtonIsActive = false;

      UpdateProductPanel();
      // Set after the panel update; OnProductClicked reads it later.
      _isSearchResult = false;
    }

    /// <summary>
    /// Shows the base list after filtering and sorting, then disables category buttons that have no
    /// matches under the current age and sort settings.
    /// </summary>
    public void UpdateProductPanel() {
      var filteredAudios = GetFilteredAudios();
      var gridItemDatas = CatalogManager.Instance.DataConverter.GetProductLiquidGridItemDatas(filteredAudios);
      _productPanel.DisplayProducts(gridItemDatas);

      var occuringCategories = GetOccuringCategories(_filterer.UniversalSet);

      _filterbar.DisableNotOccuringCategories(occuringCategories);
    }

    public void UpdateLicenses() {
      UpdateProductPanel();
    }

    /// <summary>
    /// The filter bar is rebuilt even when the screen is hidden; the search, filters and display
    /// are reset only while it is shown.
    /// </summary>
    private void OnUpdateCatalog() {
      _filterbar.OnCatalogUpdate();

      // Update filterbar & display
      if (IsShown) {
        _searchbar.ClearSearchbar(false);
        ResetFilters();
        DisplayAllProducts();
      }
    }

    /// <summary>
    /// Each keystroke refreshes the dropdown suggestions. Clearing the text also brings back the
    /// full catalog in the panel.
    /// </summary>
    public void OnSearchbarTextChanged(string inputText) {
      var foundIds = _searchEngineAccess.GetDropdownSearchSuggestions(inputText, ProductSearchFilter.Audio);
      FeedSearchbarSuggestions(foundIds);

      if (string.IsNullOrEmpty(inputText)) {
        DisplayAllProducts();
      }
    }

    private void FeedSearchbarSuggestions(List<string> audioIds) {
      var audios = CatalogManager.Instance.Accessor.GetAudios(audioIds);
      var dropdownSearchbarItemDatas = CatalogManager.Instance.DataConverter.GetDropdownProductRectItemDatas(audios);
      _searchbar.FeedSuggestions(dropdownSearchbarItemDatas);
    }

    /// <summary>
    /// Primary hits come before secondary ones in the id list given to FeedFullSearchResults.
    /// </summary>
    public void OnFullSearch(string inputText) {
      _searchbar.Retract(true);
      var result = _searchEngineAccess.GetDetailedSearchResult(inputText, ContentScreenKind.Audio);

      var productIds = new List<string>(result.PrimaryResultIds);
      productIds.AddRange(result.SecondaryResultIds);
      FeedFullSearchResults(productIds);
    }

    public void OnClearSearchbar() {
      _searchbar.ClearSearchbar(false);
      DisplayAllProducts();
    }

    public void OnProductSelected(string productId) {
      ShowProductDetailOverlay(productId);
      TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.SearchBar, productId);
    }

    /// <summary>
    /// The search result becomes the new base list, so the category, age and sort filters then
    /// narrow the search hits.
    /// </summary>
    private void FeedFullSearchResults(List<string> productIds) {
      _filterer.UniversalSet = CatalogManager.Instance.Accessor.GetAudios(productIds);
      _searchbar.ResetButtonIsActive = true;

      UpdateProductPanel();
      _isSearchResult = true;
    }

    /// <summary>
    /// The argument is not used here; the filter bar has already stored the category, and
    /// UpdateProductPanel reads it through SelectedCategory.
    /// </summary>
    private void OnCategorySelected(string category) {
      UpdateProductPanel();
    }

    private void OnAgeFilterSelected(int age) {
      UpdateProductPanel();
    }

    private void OnSortingSelected(ProductSortingKind kind) {
      UpdateProductPanel();
    }

    private void ResetFilters() {
      _filterbar.SetToDefault();
      _ageDropdown.SetStateToDefault();
      _sortDropdown.SetStateToDefault();

      // Closes both dropdowns without animation after their values are reset.
      _ageDropdown.Retract(false);
      _sortDropdown.Retract(false);
    }

    private List<AudioProduct> GetFilteredAudios() {
      // The series filter is always the all-series token here, so this screen never filters by
      // series.
      return _filterer.GetFilteredSet(_filterbar.SelectedCategory, SeriesDropdown.AllSeriesToken, _ageDropdown.SelectedAge, _sortDropdown.SelectedSorting, Licenses);
    }

    private List<string> GetOccuringCategories(List<AudioProduct> audios) {
      // The category is forced to "all" so that every category that still has products stays
      // selectable, whichever one is active.
      var filteredAudios = _filterer.GetFilteredSet(AudioFilterbar.CategoryAllToken, SeriesDropdown.AllSeriesToken, _ageDropdown.SelectedAge, _sortDropdown.SelectedSorting, Licenses);
      return GetCategoriesOfFilteredProducts(filteredAudios);
    }

    /// <summary>
    /// Returns each category found on the given products, each listed once, in the order first
    /// seen. The bought token is added once if any product appears as the content of a current
    /// license.
    /// </summary>
    private List<string> GetCategoriesOfFilteredProducts(List<AudioProduct> filteredAudios) {
      var occuringCategories = new List<string>();

      foreach (var audio in filteredAudios) {
        // Add "bought" to filterbar if there are licensed products
        if (Licenses.Where(x => x.Content == audio).Count() > 0 && !occuringCategories.Contains(AudioFilterbar.CategoryBoughtToken)) {
          occuringCategories.Add(AudioFilterbar.CategoryBoughtToken);
        }

        foreach (var category in audio.Categories) {
          if (!occuringCategories.Contains(category)) {
            occuringCategories.Add(category);
          }
        }
      }

      return occuringCategories;
    }

    private void OnProductClicked(string productId) {
      ShowProductDetailOverlay(productId);

      if (_isSearchResult) {
        TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.SearchResult, productId);
      } else {
        TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.Catalog, productId);
      }
    }

    private void OnProductInstallRequest(string productId) {
      // Install requests from the panel are only logged; audio products are installed from the
      // detail overlay.
      Debug.LogError("OnProductInstallRequest(), audioProducts need to be installed from ProductDetailOverlay");
    }

    /// <summary>
    /// Open dropdowns are closed before the overlay is requested.
    /// </summary>
    private void ShowProductDetailOverlay(string audioId) {
      _searchbar.Retract(false);
      _ageDropdown.Retract(false);
      _sortDropdown.Retract(false);

      var audio = CatalogManager.Instance.Accessor.GetAudio(audioId);
      MainUI.Instance.RequestShowOverlay(ContentOverlayKind.ProductDetail, new ProductDetailOverlayData(audio, Licenses));
    }

    private void UpdateLayout() {
      CapHeaderWidth();
      _sortDropdown.UpdateLayout();
      _ageDropdown.UpdateLayout();

      UpdateDropdownTypeTextVisibility();
    }

    /// <summary>
    /// Each dropdown's type label fits when its preferred width is smaller than its rect width
    /// minus its right margin. Both labels are shown only when both fit, so the two dropdowns
    /// always show or hide them together.
    /// </summary>
    private void UpdateDropdownTypeTextVisibility() {
      var displayTypeText = _sortDropdown.TypeTextMesh.PreferredWidth < _sortDropdown.TypeTextMeshRT.rect.width - _sortDropdown.TypeTextMesh.Margin.z;
      var displayAgeTypeText = _ageDropdown.TypeTextMesh.PreferredWidth < _ageDropdown.TypeTextMeshRT.rect.width - _ageDropdown.TypeTextMesh.Margin.z;
      _sortDropdown.TypeTextMesh.gameObject.SetActive(displayTypeText & displayAgeTypeText);
      _ageDropdown.TypeTextMesh.gameObject.SetActive(displayTypeText & displayAgeTypeText);
    }

    /// <summary>
    /// Centres the header at no more than _headerMaxWidth. Example: Width 1200 and max 1000 give a
    /// border of 100, so the left edge moves in by 100 and the right edge by 100 from its start
    /// offset. When Width is at or below the max, the border is 0.
    /// </summary>
    private void CapHeaderWidth() {
      var borderOffset = Mathf.Max(0, Width - _headerMaxWidth) / 2f;
      _headerRegion.offsetMin = _headerRegion.offsetMin.CloneAndSetX(borderOffset);
      _headerRegion.offsetMax = _headerRegion.offsetMax.CloneAndSetX(-borderOffset + _headerRegionStartOffsetMaxY);
    }
    #endregion
  }
}
