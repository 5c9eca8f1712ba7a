/*
 * Drives the catalog screen: it builds its searchbar, sort dropdown, age dropdown, category bar
 * and product panel from prefabs, routes their callbacks back into itself, and redraws the product
 * panel whenever a filter, a search or a catalog update changes something. The products being
 * browsed live in a CatalogScreenFilterer as UniversalSet. Showing the whole catalog or a full
 * search result swaps that set, and every redraw reads the current category, age and sorting back
 * from the child controls to filter and sort it. InstantiateChildren has to run before Wake, and
 * Wake before Localize or Show, since each step uses what the one before created or stored. Show
 * and Hide add and remove the window-resize layout handler, while the catalog-update handler is
 * added once in Wake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class CatalogScreen : ContentScreen, IDropdownSearchbarEventHandler
    {
        /// <summary>
        /// Optional parts of a search to apply on top of the defaults; any part left empty keeps
        /// the value ResetFilters or the cleared searchbar gave it.
        /// </summary>
        public class SearchPreset
        {
            public Optional<string> Query;
            public Optional<string> Category;
            public Optional<ProductSortingKind> Sorting;
            public Optional<int> Age;

            /// <summary>
            /// Starts every part empty, so a caller fills in only the parts it wants.
            /// </summary>
            public SearchPreset()
            {
                Query = Optional<string>.Empty();
                Category = Optional<string>.Empty();
                Sorting = Optional<ProductSortingKind>.Empty();
                Age = Optional<int>.Empty();
            }
        }

        #region UNITY INSPECTOR FIELDS

        [InjectedComponent(true), SerializeField]
        private RectTransform _searchbarContainer = null;

        [InjectedComponent(true), SerializeField]
        private RectTransform _sortDropdownContainer = null;

        [InjectedComponent(true), SerializeField]
        private RectTransform _ageDropdownContainer = null;

        [InjectedComponent(true), SerializeField]
        private RectTransform _categoryFilterContainer = null;

        [InjectedComponent(true), SerializeField]
        private RectTransform _productPanelContainer = null;

        [Space, InjectedAsset, SerializeField]
        private GameObject _catalogSearchbarPrefab = null;

        [InjectedAsset, SerializeField]
        private GameObject _sortDropdownPrefab = null;

        [InjectedAsset, SerializeField]
        private GameObject _ageDropdownPrefab = null;

        [InjectedAsset, SerializeField]
        private GameObject _categoryFilterbarPrefab = null;

        [InjectedAsset, SerializeField]
        private GameObject _productPanelPrefab = null;

        [Space, InjectedComponent(true), SerializeField]
        private RectTransform _headerRegion = null;

        /// <summary>
        /// Widest the header may grow; any extra screen width is split into equal padding on both
        /// sides by CapHeaderWidth.
        /// </summary>
        [Inline, SerializeField]
        private float _headerMaxWidth;

        #endregion UNITY INSPECTOR FIELDS


        private ISearchEngineAccess _searchEngineAccess = null;
        private IPenInstallRequestHandler _penInstallRequestHandler = null;

        private DropdownSearchbar _dropdownSearchbar = null;
        private SortDropdown _sortDropdown = null;
        private AgeDropdown _ageDropdown = null;
        private CategoryFilterBar _categoryFilterbar = null;
        private ProductPanel _productPanel = null;

        private CatalogScreenFilterer _filterer;

        /// <summary>
        /// Holds the header's offsetMax.x as found on Wake, so CapHeaderWidth adds its padding to
        /// the authored right offset instead of replacing it.
        /// </summary>
        private float _headerRegionStartOffsetMaxY;

        /// <summary>
        /// Tells OnProductClicked whether the panel currently shows search results, which picks the
        /// tracking method.
        /// </summary>
        private bool _isSearchResult;


        public override ContentScreenKind ScreenKind => ContentScreenKind.Catalog;

        /// <summary>
        /// The filterer treats a category equal to this label as no category filter, and
        /// GetOccuringCategories passes it to filter by age alone.
        /// </summary>
        public string AllCategory => _categoryFilterbar.localizedCategoryAll;
        /// <summary>
        /// Age value that the filterer, after WakeChildren, treats as no age filter.
        /// </summary>
        public int AllAge => -1;

        public IProductAnimatorSource ProductAnimatorSource => _productPanel.ProductAnimatorSource;

        #region SETUP

        public override void InstantiateChildren()
        {
            _filterer = new CatalogScreenFilterer();

            _dropdownSearchbar = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DropdownSearchbar>(_catalogSearchbarPrefab, _searchbarContainer, false, "DropdownSearchbar");
            _sortDropdown = GameObjectUtils.InstantiateFromPrefabAndGetComponent<SortDropdown>(_sortDropdownPrefab, _sortDropdownContainer, false, "CatalogSortDropdown");
            _ageDropdown = GameObjectUtils.InstantiateFromPrefabAndGetComponent<AgeDropdown>(_ageDropdownPrefab, _ageDropdownContainer, false, "AgeDropdown");
            _categoryFilterbar = GameObjectUtils.InstantiateFromPrefabAndGetComponent<CategoryFilterBar>(_categoryFilterbarPrefab, _categoryFilterContainer, false, "CategoryFilterbar");
            _productPanel = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ProductPanel>(_productPanelPrefab, _productPanelContainer, false, "ProductPanel");
        }

        /// <summary>
        /// Stores the services, records the header offset, wakes the children, subscribes to
        /// catalog updates and lays the header out once.
        /// </summary>
        public void Wake(ISearchEngineAccess searchEngineAccess, IPenInstallRequestHandler penInstallRequestHandler)
        {
            base.Wake();

            _searchEngineAccess = searchEngineAccess;
            _penInstallRequestHandler = penInstallRequestHandler;

            // Has to be read before the first UpdateLayout, because CapHeaderWidth rewrites
            // offsetMax.
            _headerRegionStartOffsetMaxY = _headerRegion.offsetMax.x;

            WakeChildren();

            CatalogManager.OnCatalogUpdate += OnUpdateCatalog;             
            UpdateLayout();
        }

        private void WakeChildren()
        {
            _dropdownSearchbar.Wake(this);
            _sortDropdown.Wake(OnSortingSelected);
            _ageDropdown.Wake(OnAgeFilterSelected);
            _categoryFilterbar.Wake(OnCategorySelected);
            _productPanel.Wake(OnProductClicked, OnProductDownloadRequest);
            // Tells the filterer which age value means all ages.
            _filterer.Wake(AllAge);
        }

        public void Init()
        {
            InitChildren();
        }

        private void InitChildren()
        {
        }

        public override void Localize()
        {
            _categoryFilterbar.Localize();
            _dropdownSearchbar.Localize();
            _sortDropdown.Localize();
            _ageDropdown.Localize();

            _dropdownSearchbar.InputFieldPlaceholder = LocalizationManager.Instance.Get("catalog_screen_search_placeholder");

            // The filterer compares the active category with this label by string equality, so it
            // is refreshed on every localization; a stale label would be used as a real category
            // filter.
            _filterer.LocalizedAllCategories = _categoryFilterbar.localizedCategoryAll;
        }

        #endregion SETUP


        #region EVENTS

        /// <summary>
        /// Resets the filters and shows the full catalog first, then applies any preset carried in
        /// the screen data, so a preset always starts from the defaults.
        /// </summary>
        public override void Show()
        {
            base.Show();

            ResetFilters();
            DisplayAllProducts();

            _productPanel.OnShow();

            _dropdownSearchbar.ClearSearchbar(false);
            _ageDropdown.Retract(false);
            _sortDropdown.Retract(false);

            if (Data.IsPresent)
            {
                CatalogScreenData attribs =
                    Data.Get() as CatalogScreenData;

                if (attribs.Preset.IsPresent)
                {
                    ApplyPreset(attribs.Preset.Get());
                }
            }

            // Added on every Show and removed in Hide, so the handler is subscribed only while the
            // screen is shown.
            UserInterfaceController.OnWindowResized += UpdateLayout;
            UpdateLayout();
        }

        public override void Hide()
        {
            base.Hide();

            _productPanel.OnHide();

            UserInterfaceController.OnWindowResized -= UpdateLayout;
        }

        #endregion EVENTS


        #region LOGIC

        /// <summary>
        /// Swaps in the whole catalog as the set to filter, hides the reset button and redraws; the
        /// search flag is cleared after the redraw.
        /// </summary>
        private void DisplayAllProducts()
        {
            _filterer.UniversalSet = CatalogManager.Instance.Accessor.GetProducts();
            _dropdownSearchbar.ResetButtonIsActive = false;

            UpdateProductPanel();
            _isSearchResult = false;
        }

        /// <summary>
        /// Filters and sorts the current set using the controls' state, converts the result to grid
        /// items and displays them, then disables categories that no product in the set would match
        /// at the selected age.
        /// </summary>
        public void UpdateProductPanel()
        {
            List<Product> filteredProducts = GetFilteredProducts();
            List<ProductLiquidGridItemData> productsDatas = CatalogManager.Instance.DataConverter.GetProductLiquidGridItemDatas(filteredProducts);

            _productPanel.DisplayProducts(productsDatas);

            List<string> occuringCategories = GetOccuringCategories(_filterer.UniversalSet);
            _categoryFilterbar.DisableNotOccuringCategories(occuringCategories);
        }

        /// <summary>
        /// The category bar is refreshed on every update, but the product view is rebuilt only
        /// while shown, because Show does the same reset on its next call.
        /// </summary>
        private void OnUpdateCatalog()
        {
            _categoryFilterbar.OnCatalogUpdate();

            if (IsShown)
            {
                ResetFilters();
                _dropdownSearchbar.ClearSearchbar(false);
                DisplayAllProducts();
            }
        }

        #region SEARCHBAR

        /// <summary>
        /// Clears the search and shows all products, sets each control the preset names, runs a
        /// full search if query text ended up in the field, then redraws so the preset filters
        /// apply. Example: a preset with only a category shows the whole catalog limited to that
        /// category.
        /// </summary>
        public void ApplyPreset(SearchPreset preset)
        {
            OnClearSearchbar();

            if (preset.Query.IsPresent)
            {
                _dropdownSearchbar.InputFieldText = preset.Query.Get();
            }

            if (preset.Sorting.IsPresent)
            {
                _sortDropdown.SetActiveState(preset.Sorting.Get().ToString());
            }

            if (preset.Category.IsPresent)
            {
                _categoryFilterbar.SetCategory(preset.Category.Get());
            }

            if (preset.Age.IsPresent)
            {
                _ageDropdown.SetActiveState(preset.Age.Get());
            }

            // Reads the field back rather than the preset, so a preset with an empty query string
            // does not search.
            if (!string.IsNullOrEmpty(_dropdownSearchbar.InputFieldText))
            {
                OnFullSearch(_dropdownSearchbar.InputFieldText);
            }

            UpdateProductPanel();
        }

        /// <summary>
        /// Suggestions are refreshed on each text change, and clearing the field also brings back
        /// the full catalog.
        /// </summary>
        public void OnSearchbarTextChanged(string inputText)
        {
            List<string> suggestionIds = _searchEngineAccess.GetDropdownSearchSuggestions(inputText, ProductSearchFilter.Product);
            FeedSearchbarSuggestions(suggestionIds);

            if (string.IsNullOrEmpty(inputText))
            {
                DisplayAllProducts();
            }
        }

        /// <summary>
        /// Looks up the suggested ids in the catalog and converts them to dropdown items.
        /// </summary>
        private void FeedSearchbarSuggestions(List<string> productIds)
        {
            List<DropdownSearchbarItemData> itemDatas = CatalogManager.Instance.DataConverter.GetDropdownProductRectItemDatas(CatalogManager.Instance.Accessor.GetProducts(productIds));
            _dropdownSearchbar.FeedSuggestions(itemDatas);
        }

        /// <summary>
        /// Primary results come before secondary ones in the combined list, and they stay in that
        /// order unless the active sorting reorders them.
        /// </summary>
        public void OnFullSearch(string inputText)
        {
            _dropdownSearchbar.Retract(true);

            DetailedSearchResult searchResult = _searchEngineAccess.GetDetailedSearchResult(inputText, ContentScreenKind.Catalog);

            List<string> combinedProductIds = new List<string>(searchResult.PrimaryResultIds);
            combinedProductIds.AddRange(searchResult.SecondaryResultIds);

            FeedFullSearchResults(combinedProductIds);
        }

        public void OnClearSearchbar()
        {
            _dropdownSearchbar.ClearSearchbar(false);
            DisplayAllProducts();
        }

        /// <summary>
        /// Picking a suggestion opens the product directly and is tracked as a searchbar find.
        /// </summary>
        public void OnProductSelected(string productId)
        {
            ShowProductDetailOverlay(productId);
            TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.SearchBar, productId);
        }

        /// <summary>
        /// The search results become the set to filter, so category, age and sorting then narrow
        /// the results, and the reset button lets the user return to the full catalog.
        /// </summary>
        private void FeedFullSearchResults(List<string> productIds)
        {
            _filterer.UniversalSet = CatalogManager.Instance.Accessor.GetProducts(productIds);
            _dropdownSearchbar.ResetButtonIsActive = true;

            UpdateProductPanel();
            _isSearchResult = true;
        }

        #endregion SEARCHBAR


        #region FILTERING

        /// <summary>
        /// The argument is not used: UpdateProductPanel reads the new state back from the control,
        /// and the same holds for the age and sorting handlers.
        /// </summary>
        private void OnCategorySelected(string category)
        {
            UpdateProductPanel();
        }

        private void OnAgeFilterSelected(int age)
        {
            UpdateProductPanel();
        }

        private void OnSortingSelected(ProductSortingKind kind)
        {
            UpdateProductPanel();
        }

        /// <summary>
        /// Called before DisplayAllProducts in Show and OnUpdateCatalog, so the first redraw
        /// already uses the default filters.
        /// </summary>
        private void ResetFilters()
        {
            _categoryFilterbar.SetToDefault();
            _ageDropdown.SetStateToDefault();
            _sortDropdown.SetStateToDefault();
        }

        #endregion FILTERING


        #region SORTING

        private List<Product> GetFilteredProducts()
        {
            return _filterer.GetFilteredSet(_categoryFilterbar.ActiveCategory, _ageDropdown.SelectedAge, _sortDropdown.SelectedSorting);
        }

        /// <summary>
        /// Filters the current set by age only, with the category fixed to all, and collects each
        /// product category not yet collected. Example: products tagged [A, B] and [B, C] give A,
        /// B, C. The category bar uses this list to disable categories that would show nothing.
        /// </summary>
        private List<string> GetOccuringCategories(List<Product> products)
        {
            List<Product> ageFilteredProducts = _filterer.GetFilteredSet(AllCategory, _ageDropdown.SelectedAge, _sortDropdown.SelectedSorting);

            List<string> categories = new List<string>();
            for (int i = 0; i < ageFilteredProducts.Count; i++)
            {
                categories.AddRange(ageFilteredProducts[i].Categories.Where(x => !categories.Contains(x)));
            }

            return categories;
        }
        #endregion SORTING




        /// <summary>
        /// Tracked as a search-result find or a plain catalog find, depending on which kind of set
        /// the last redraw came from.
        /// </summary>
        private void OnProductClicked(string productId)
        {
            ShowProductDetailOverlay(productId);

            if (_isSearchResult)
            {
                TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.SearchResult, productId);
            }
            else
            {
                TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.Catalog, productId);
            }
        }

        /// <summary>
        /// Hands the product to the pen install handler, marked as requested from this screen.
        /// </summary>
        private void OnProductDownloadRequest(string productId)
        {
            _penInstallRequestHandler.OnInstallProductInput(CatalogManager.Instance.Accessor.GetProduct(productId), InstallRequester.CatalogScreen);
        }

        /// <summary>
        /// Closes any open searchbar or dropdown before the detail overlay opens over the screen.
        /// </summary>
        private void ShowProductDetailOverlay(string productId)
        {
            _dropdownSearchbar.Retract(false);
            _ageDropdown.Retract(false);
            _sortDropdown.Retract(false);

            Product product = CatalogManager.Instance.Accessor.GetProduct(productId);
            MainUI.Instance.RequestShowOverlay(ContentOverlayKind.ProductDetail, new ProductDetailOverlayData(product));
        }

        #endregion LOGIC


        #region LAYOUT

        private void UpdateLayout()
        {
            CapHeaderWidth();

            _sortDropdown.UpdateLayout();
            _ageDropdown.UpdateLayout();

            UpdateDropdownTypeTextVisibility();
        }

        /// <summary>
        /// Each dropdown's type label fits if its preferred width is below the label area minus its
        /// right margin; both labels are shown only when both fit and are otherwise hidden
        /// together.
        /// </summary>
        private void UpdateDropdownTypeTextVisibility()
        {
            bool showSortDropdownType = _sortDropdown.TypeTextMesh.PreferredWidth < (_sortDropdown.TypeTextMeshRT.rect.width - _sortDropdown.TypeTextMesh.Margin.z);
            bool showAgeDropdownType = _ageDropdown.TypeTextMesh.PreferredWidth < (_ageDropdown.TypeTextMeshRT.rect.width - _ageDropdown.TypeTextMesh.Margin.z);

            _sortDropdown.TypeTextMesh.gameObject.SetActive(showSortDropdownType && showAgeDropdownType);
            _ageDropdown.TypeTextMesh.gameObject.SetActive(showSortDropdownType && showAgeDropdownType);
        }

        /// <summary>
        /// Pads the header evenly once the screen is wider than the cap. Example: Width 1200 with a
        /// cap of 800 gives 200 on each side, so offsetMin.x is 200 and offsetMax.x is the stored
        /// start value minus 200. At or below the cap the padding is 0 and the start offsets come
        /// back.
        /// </summary>
        private void CapHeaderWidth()
        {
            float requiredPadding = (Mathf.Max(0f, Width - _headerMaxWidth) / 2f);

            _headerRegion.offsetMin = _headerRegion.offsetMin.CloneAndSetX(requiredPadding);
            _headerRegion.offsetMax = _headerRegion.offsetMax.CloneAndSetX((-requiredPadding) + _headerRegionStartOffsetMaxY);
        }

        #endregion LAYOUT
    }
}
