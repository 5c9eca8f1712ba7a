/*
 * Builds the product download screen. It switches between a Home layout (welcome text, searchbar,
 * marketing module) and a SearchResults layout (compact searchbar, category filter bar, result
 * grid). Typed text goes to the search engine. The returned product ids are turned into catalog
 * items by CatalogManager and fed either to the dropdown suggestions or to the result grid and
 * filter bar. Every state change goes through SetState: it either completes at once or fires an
 * Animator trigger, waits the clip length in a coroutine, and meanwhile moves the searchbar region
 * each frame from animationProgressParam. InstantiateChildren must run before Wake, because Wake
 * lays out and wakes the child widgets it creates; Show and Hide add and remove the resize and
 * scroll subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;
using UnityEngine.UI;

using static Garroza.Tiptoi.UILayer.UserInterfaceController;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// The dropdown searchbar receives this instance as its handler in WakeChildren, and the grid,
    /// filter bar and marketing module get method callbacks from here.
    /// </summary>
    public class DownloadScreen : ContentScreen, IDropdownSearchbarEventHandler
    {
        #region Data

        /// <summary>
        /// The RectTransform regions below are the parents the child prefabs are instantiated into,
        /// and the layout code resizes and moves them.
        /// </summary>
        [InjectedComponent(editable : true)]
        [SerializeField]
        TipToiTextMesh _headlineTextMesh;
        [InjectedComponent(editable : true)]
        [SerializeField]
        TipToiTextMesh _infoTextMesh;
        [InjectedComponent(editable : true)]
        [SerializeField]
        RectTransform _welcomeRegion;
        [InjectedComponent(editable : true)]
        [SerializeField]
        RectTransform _searchbarRegion;
        [InjectedComponent(editable : true)]
        [SerializeField]
        RectTransform _marketingModuleRegion;
        [InjectedComponent(editable : true)]
        [SerializeField]
        RectTransform _searchResultsFilterRegion;
        [InjectedComponent(editable : true)]
        [SerializeField]
        RectTransform _searchResultsProductRegion;
        [InjectedComponent(editable : true)]
        [SerializeField]
        RectTransform _productDetailOverlayRegion;

        [InjectedComponent(editable: true)]
        [SerializeField]
        [Space]
        Animator _animator;
        [InjectedAsset(editable: true)]
        [SerializeField]
        AnimationClip _showHomeAnimationClip;
        [InjectedAsset(editable: true)]
        [SerializeField]
        AnimationClip _showSearchResultsAnimationClip;

        [InjectedAsset(editable: true)]
        [SerializeField]
        [Space]
        GameObject _marketingModulePrefab;
        [InjectedAsset(editable: true)]
        [SerializeField]
        GameObject _searchbarPrefab;
        [InjectedAsset(editable: true)]
        [SerializeField]
        GameObject _categoryFilterBarPrefab;
        [InjectedAsset(editable: true)]
        [SerializeField]
        GameObject _searchResultsGridPrefab;

        // Animator parameters
        const string SHOW_HOME_TRIGGER = "ShowHome";
        /// <summary>
        /// These names must match the parameters of the Animator controller: the Show triggers
        /// start a transition clip, and the Shown triggers are set once the transition has been
        /// committed.
        /// </summary>
        const string HOME_SHOWN_TRIGGER = "HomeShown";
        const string SHOW_SEARCH_RESULTS_TRIGGER = "ShowSearchResults";
        const string SEARCH_RESULTS_SHOWN_TRIGGER = "SearchResultsShown";

        // Layout constraints
        const float SEARCHBAR_WIDTH_MAX = 890f;
        /// <summary>
        /// The searchbar width is capped: a 1200-wide region gives 890, a 700-wide region gives
        /// 700.
        /// </summary>
        const float HOME_SEARCHBAR_REGION_HEIGHT_MAX = 200f;
        const float SEARCHRESULTS_SEARCHBAR_REGION_HEIGHT = 80f;
        const float SEARCHRESULTS_SEARCHBAR_REGION_POS_Y = -20f;

        /// <summary>
        /// The settled state; it changes only in OnStateTransitionComplete, never when a transition
        /// starts.
        /// </summary>
        [SerializeField]
        [Inline(editable : true)]
        DownloadScreenState _state;
        /// <summary>
        /// Present from SetState until the end of OnStateTransitionComplete; while present, the
        /// layout methods leave the searchbar and marketing regions alone so the animation drives
        /// them.
        /// </summary>
        Optional<DownloadScreenState> _transitioningState = Optional<DownloadScreenState>.Empty();

        ISearchEngineAccess _searchEngineAccess;
        IPenInstallRequestHandler _penInstallRequestHandler;

        MarketingModule _marketingModule;
        DropdownSearchbar _dropdownSearchbar;
        CategoryFilterBar _categoryFilterBar;
        SearchResultGrid _searchResultGrid;

        /// <summary>
        /// Non-null only while an animated transition runs; IsWithinStateAnimation reads it to
        /// block full searches.
        /// </summary>
        Coroutine _stateAnimationCoroutine;
        /// <summary>
        /// Built once in Wake from the clip lengths and reused by every transition coroutine.
        /// </summary>
        WaitForSeconds _showHomeAnimationClipSeconds;
        WaitForSeconds _showSearchResultsAnimationClipSeconds;

        /// <summary>
        /// Never written in this file; OnAnimationUpdate maps it through _animationCurve to blend
        /// between the Home and SearchResults searchbar geometry.
        /// </summary>
        [SerializeField]
        [AnimatableRanged(editable : true)]
        public float animationProgressParam = 0f;
        [SerializeField]
        [Inline(editable : false)]
        AnimationCurve _animationCurve = null;

        #endregion

        /// <summary>
        /// Each prefab is parented under its region; the fields set here are used by Wake, so this
        /// must run first.
        /// </summary>
        public override void InstantiateChildren()
        {
            _marketingModule = GameObjectUtils.InstantiateFromPrefabAndGetComponent<MarketingModule>(_marketingModulePrefab, _marketingModuleRegion, false, "MarketingModule");
            _dropdownSearchbar = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DropdownSearchbar>(_searchbarPrefab, _searchbarRegion, false, "DropdownSearchbar");
            _categoryFilterBar = GameObjectUtils.InstantiateFromPrefabAndGetComponent<CategoryFilterBar>(_categoryFilterBarPrefab, _searchResultsFilterRegion, false, "CategoryFilterBar");
            _searchResultGrid = GameObjectUtils.InstantiateFromPrefabAndGetComponent<SearchResultGrid>(_searchResultsGridPrefab, _searchResultsProductRegion, false, "SearchResultGrid");
        }

        /// <summary>
        /// Caches the dependencies and clip waits, subscribes to catalog updates, lays out for the
        /// current size, and only then wakes the children.
        /// </summary>
        public void Wake(ISearchEngineAccess searchEngineAccess, IPenInstallRequestHandler penInstallRequestHandler)
        {
            base.Wake();

            _searchEngineAccess = searchEngineAccess;
            _penInstallRequestHandler = penInstallRequestHandler;

            _showHomeAnimationClipSeconds = new WaitForSeconds(_showHomeAnimationClip.length);
            _showSearchResultsAnimationClipSeconds = new WaitForSeconds(_showSearchResultsAnimationClip.length);

            CatalogManager.OnCatalogUpdate += OnCatalogUpdate;

            UpdateLayoutRelativeToScreen();
            WakeChildren();
        }

        void WakeChildren()
        {
            // The download buttons of both the marketing module and the grid route to
            // OnDownloadProduct.
            _marketingModule.Wake(OnDownloadProduct);
            _dropdownSearchbar.Wake(this);
            _categoryFilterBar.Wake(OnFilterSelected);
            _searchResultGrid.Wake(OnSearchResultsProductSelected, OnDownloadProduct);
        }

        public void Init()
        {

        }

        /// <summary>
        /// Sets this screen's own texts from localization keys, then lets each child localize
        /// itself.
        /// </summary>
        public override void Localize()
        {
            _headlineTextMesh.Text = LocalizationManager.Instance.Get("download_screen_headline");
            _infoTextMesh.Text = LocalizationManager.Instance.Get("download_screen_info");
            _dropdownSearchbar.InputFieldPlaceholder = LocalizationManager.Instance.Get("download_screen_search_placeholder");

            _marketingModule.Localize();
            _dropdownSearchbar.Localize();
            _searchResultGrid.Localize();
            _categoryFilterBar.Localize();
        }

        /// <summary>
        /// Suggestions keep primary ids ahead of secondary ones: primary [a,b] and secondary [c]
        /// give [a,b,c]. The screen state is not touched.
        /// </summary>
        public void OnSearchbarTextChanged(string inputText)
        {
            var searchResult = _searchEngineAccess.GetDetailedSearchResult(inputText, kind: ContentScreenKind.Download);

            var searchResults = new List<string>(searchResult.PrimaryResultIds);
            searchResults.AddRange(searchResult.SecondaryResultIds);

            FeedSearchbarSuggestions(searchResults);
        }

        public void OnFullSearch(string inputText)
        {
            if (IsWithinStateAnimation) { // Prevent searching while the state transition is still animating
                return;
            }

            // Closes the suggestion dropdown before the grid takes over the view.
            _dropdownSearchbar.Retract(animate: true);

            var searchResult = _searchEngineAccess.GetDetailedSearchResult(inputText, kind: ContentScreenKind.Download);

            var searchResults = new List<string>(searchResult.PrimaryResultIds);
            searchResults.AddRange(searchResult.SecondaryResultIds);

            FeedFullSearchResults(searchResults);

            // Only Home starts a transition; in SearchResults the grid is just refilled in place.
            if (_state == DownloadScreenState.Home) {
                SetState(DownloadScreenState.SearchResults);
            }
        }

        public void OnClearSearchbar()
        {
            _dropdownSearchbar.ClearSearchbar(false);

            // Clearing goes back to Home only from SearchResults; in Home the searchbar is simply
            // emptied.
            if (_state == DownloadScreenState.SearchResults) {
                SetState(DownloadScreenState.Home);
            }
        }

        void FeedSearchbarSuggestions(List<string> productIds)
        {
            // Ids are resolved to products, then converted to the item data the dropdown renders.
            var dropDownSearchbarItemDatas = CatalogManager.Instance.DataConverter.GetDropdownProductRectItemDatas(CatalogManager.Instance.Accessor.GetProducts(productIds));
            _dropdownSearchbar.FeedSuggestions(dropDownSearchbarItemDatas);
        }

        public void SelectSearchbar()
        {
            TiptoiEventSystem.Instance.EventSystem.SetSelectedGameObject(null); // deselect currently selected (might not be inside this screen)
            _dropdownSearchbar.Select();
        }

        /// <summary>
        /// Resetting the filter and applying it before disabling categories keeps a filter from the
        /// previous search from hiding the new results.
        /// </summary>
        void FeedFullSearchResults(List<string> productIds)
        {
            var productListAndLiquidGridItemDatas = CatalogManager.Instance.DataConverter.GetProductLiquidGridItemDatas(CatalogManager.Instance.Accessor.GetProducts(productIds));
            _searchResultGrid.FeedSearchResults(_dropdownSearchbar.InputFieldText, productListAndLiquidGridItemDatas);

            _categoryFilterBar.SetToDefault();
            OnFilterSelected(_categoryFilterBar.ActiveCategory);

            // Categories with no matching result are disabled, so the user cannot pick a filter
            // that shows an empty grid.
            var occuringCategories = _searchResultGrid.GetOccuringCategories();
            _categoryFilterBar.DisableNotOccuringCategories(occuringCategories);
        }

        void OnFilterSelected(string filter)
        {
            _searchResultGrid.SelectedFilter = filter;
            _searchResultGrid.UpdateDisplay();
        }

        /// <summary>
        /// Opens the product detail overlay and records the find as a search-result pick; the
        /// searchbar path does the same through ShowProduct and OnProductSelected.
        /// </summary>
        void OnSearchResultsProductSelected(string productId)
        {
            var product = CatalogManager.Instance.Accessor.GetProduct(productId);
            MainUI.Instance.RequestShowOverlay(ContentOverlayKind.ProductDetail,
                new ProductDetailOverlayData(product: product), null);

            TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.SearchResult, productId);
        }

        /// <summary>
        /// Rebuilds grid item data from the products still present in the current results: three
        /// results with one absent product give two items. It then refreshes the enabled categories
        /// and the marketing items.
        /// </summary>
        public void UpdateProductPanel()
        {
            var selectedProducts = _searchResultGrid.AllSearchResults.Where(x => x.Product.IsPresent).Select(x => x.Product.Get()).ToList();

            var productDtos = CatalogManager.Instance.DataConverter.GetProductLiquidGridItemDatas(selectedProducts);
            _searchResultGrid.AllSearchResults = productDtos;
            _searchResultGrid.UpdateDisplay();

            var occuringCategories = _searchResultGrid.GetOccuringCategories();
            _categoryFilterBar.DisableNotOccuringCategories(occuringCategories);

            _marketingModule.UpdateMarketingItems();
        }

        public void OnProductSelected(string productId)
        {
            ShowProduct(productId);
            TrackingManager.FoundProduct(ScreenKind, FoundProductMethod.SearchBar, productId);
        }

        void ShowProduct(string productId)
        {
            // Retracts without animation so the dropdown is closed before the overlay appears.
            _dropdownSearchbar.Retract(animate: false);

            var product = CatalogManager.Instance.Accessor.GetProduct(productId);
            MainUI.Instance.RequestShowOverlay(ContentOverlayKind.ProductDetail,
                new ProductDetailOverlayData(product: product), null);
        }

        /// <summary>
        /// The requester is passed through unchanged, so the install handler can tell the marketing
        /// module from the grid.
        /// </summary>
        void OnDownloadProduct(string productId, InstallRequester requester)
        {
            var product = CatalogManager.Instance.Accessor.GetProduct(productId);
            _penInstallRequestHandler.OnInstallProductInput(product, requester);
        }

        /// <summary>
        /// Every Show resets to Home without animation, so a screen left in SearchResults reopens
        /// on Home.
        /// </summary>
        public override void Show()
        {
            base.Show();
            SetState(DownloadScreenState.Home, animate: false);
            _searchResultGrid.OnShow();
            _marketingModule.UpdateMarketingItems();

            UserInterfaceController.OnWindowResized += OnWindowResized;

            MouseInputs.Scrolling.SubscribeToFallbackScrolls(_searchResultGrid);
        }

        public override void Hide()
        {
            // The visibility is captured before base.Hide so the children's hide hooks run only
            // when this call actually hid the screen, not on repeated Hide calls.
            bool wasShown = isShown;
            base.Hide();

            // Removing a delegate that is not subscribed is a no-op for C# events, so this is
            // harmless when Show never ran.
            UserInterfaceController.OnWindowResized -= OnWindowResized;

            MouseInputs.Scrolling.UnsubscribeFromFallbackScrolls(_searchResultGrid);

            if (isShown != wasShown)
            {
                _dropdownSearchbar.OnHide();
                _searchResultGrid.OnHide();
            }
        }

        public override void OnTransitingInComplete()
        {
            if (_state == DownloadScreenState.Home) { // Prevent Jump from SearchResults to Home state, when the latter is only transitioning
                SelectSearchbar();
            }
        }

        /// <summary>
        /// Same Home-only check as above, applied when an overlay covering this screen closes.
        /// </summary>
        public override void OnCoveringOverlayHidden()
        {
            if (_state == DownloadScreenState.Home) { // Prevent Jump from SearchResults to Home state, when the latter is only transitioning
                SelectSearchbar();
            }
        }

        #region DownloadScreen state management

        /// <summary>
        /// Set the state and optionally animate the transition
        /// </summary>
        void SetState(DownloadScreenState targetState, bool animate = true)
        {
            // The reset button follows the target state at once, before any animation finishes.
            _dropdownSearchbar.ResetButtonIsActive = targetState == DownloadScreenState.SearchResults;

            // Must be set before either branch, because OnStateTransitionComplete reads it with
            // Get().
            _transitioningState = Optional<DownloadScreenState>.Of(targetState);

            if (animate) { // Wait for animation to finish
                PlayTransitionAnimation(targetState);
            } else { // Finish immediately
                OnStateTransitionComplete(targetState);
            }
        }

        /// <summary>
        /// Commits the transition: stops the coroutine and the per-frame callback, stores the
        /// state, fires the Shown trigger, and snaps the searchbar region once before clearing the
        /// transition marker.
        /// </summary>
        void OnStateTransitionComplete(DownloadScreenState targetState)
        {
            StopStateAnimation();

            _state = targetState;

            if (_animator.isActiveAndEnabled && _animator.runtimeAnimatorController != null) {
                _animator.SetTrigger(_transitioningState.Get() == DownloadScreenState.Home ? HOME_SHOWN_TRIGGER : SEARCH_RESULTS_SHOWN_TRIGGER); // @HACK: Make the animator go to its default
                // Runs while _transitioningState is still present; after it is cleared,
                // OnAnimationUpdate would do nothing.
                OnAnimationUpdate();
            }

            _transitioningState = Optional<DownloadScreenState>.Empty();

            // Home is laid out again here because the layout passes were skipped during the
            // transition.
            if (_state == DownloadScreenState.Home) {
                UpdateLayoutRelativeToScreen();
                SelectSearchbar();
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// A window resize re-lays out the regions and lets the marketing module adapt to the new
        /// size.
        /// </summary>
        void OnWindowResized()
        {
            UpdateLayoutRelativeToScreen();
            _marketingModule.OnScreenDimensionsChanged();
        }

        void UpdateLayoutRelativeToScreen()
        {
            LayoutSearchbarRelativeToScreen();
            LayoutMarketingRelativeToScreen();
        }

        void LayoutSearchbarRelativeToScreen()
        {
            _dropdownSearchbar.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(_searchbarRegion.rect.width, SEARCHBAR_WIDTH_MAX));

            if (_state == DownloadScreenState.Home && !_transitioningState.IsPresent) { // @HACK: Else playing the transition clips will conflict with updating the region
                // WelcomeRegionEndY is a positive distance down from the top, so it is negated: a
                // welcome y of -100 with rect.y -150 puts the searchbar at y -250.
                _searchbarRegion.anchoredPosition = _searchbarRegion.anchoredPosition.CloneAndSetY(-WelcomeRegionEndY);
                _searchbarRegion.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CalculateSearchbarRegionHeightInHomeState());
            }
        }

        void LayoutMarketingRelativeToScreen()
        {
            if (!_transitioningState.IsPresent) { // @HACK: Else playing the transition clips will conflict with updating the region
                // With the welcome region ending at 250 and a Home searchbar height of 200 on a
                // 1000-high screen, the marketing region starts at 450 and is 550 high.
                var marketingRegionTop = Mathf.Abs(HomeStateSearchbarTargetPosY) + HomeStateSearchbarTargetHeight;
                var marketingRegionHeight = RectTransform.rect.height - marketingRegionTop;

                _marketingModuleRegion.anchoredPosition = _marketingModuleRegion.anchoredPosition.CloneAndSetY(-marketingRegionTop);
                _marketingModuleRegion.sizeDelta = _marketingModuleRegion.sizeDelta.CloneAndSetY(marketingRegionHeight);
            }
        }

        /// <summary>
        /// Absolute values make the sum a downward distance whatever the signs of the welcome
        /// region's offsets.
        /// </summary>
        float WelcomeRegionEndY => Mathf.Abs(_welcomeRegion.anchoredPosition.y) + Mathf.Abs(_welcomeRegion.rect.y);
        #endregion

        #region Animations

        const float HOME_SEARCHBAR_REGION_HEIGHT_SCALAR = 0.25f;
        /// <summary>
        /// A 600-high screen gives 150; a 1000-high screen gives 250, capped to 200.
        /// </summary>
        float CalculateSearchbarRegionHeightInHomeState()
        {
            return Mathf.Min(RectTransform.rect.height * HOME_SEARCHBAR_REGION_HEIGHT_SCALAR, HOME_SEARCHBAR_REGION_HEIGHT_MAX);
        }

        /// <summary>
        /// A no-op when no animated transition is running, as happens on an immediate SetState.
        /// </summary>
        void StopStateAnimation()
        {
            if (_stateAnimationCoroutine != null) {
                StopCoroutine(_stateAnimationCoroutine);
                _stateAnimationCoroutine = null;

                UpdateManager.Instance.DeregisterUpdateCallback(OnAnimationUpdate);
            }
        }

        /// <summary>
        /// Starts three things that StopStateAnimation later undoes: the Animator trigger, the
        /// timing coroutine, and the per-frame geometry update.
        /// </summary>
        void PlayTransitionAnimation(DownloadScreenState targetState)
        {
            _animator.SetTrigger(targetState == DownloadScreenState.Home ? SHOW_HOME_TRIGGER : SHOW_SEARCH_RESULTS_TRIGGER);
            _stateAnimationCoroutine = StartCoroutine(NotifyAnimationCompletion(targetState));

            UpdateManager.Instance.RegisterUpdateCallback(OnAnimationUpdate);
        }

        /// <summary>
        /// Completion is timed from the cached clip length, not from the Animator's own state, so
        /// the clip assets must match the controller's transitions.
        /// </summary>
        IEnumerator NotifyAnimationCompletion(DownloadScreenState targetState)
        {
            var stateTransitionClipLength = targetState == DownloadScreenState.Home ? _showHomeAnimationClipSeconds : _showSearchResultsAnimationClipSeconds;
            yield return stateTransitionClipLength;
            OnStateTransitionComplete(targetState);
        }

        /// <summary>
        /// Curve output 0 gives the Home geometry and 1 gives the SearchResults geometry. At 0.5,
        /// with a Home height of 200 and y of -250, the region becomes 140 high at y -135.
        /// </summary>
        void OnAnimationUpdate()
        {
            if (_transitioningState.IsPresent) {
                var targetHeight = Mathf.Lerp(HomeStateSearchbarTargetHeight, SearchStateSearchbarTargetHeight, _animationCurve.Evaluate(animationProgressParam));
                var targetPosY = Mathf.Lerp(HomeStateSearchbarTargetPosY, SearchStateSearchbarTargetPosY, _animationCurve.Evaluate(animationProgressParam));

                _searchbarRegion.sizeDelta = _searchbarRegion.sizeDelta.CloneAndSetY(targetHeight);
                _searchbarRegion.anchoredPosition = _searchbarRegion.anchoredPosition.CloneAndSetY(targetPosY);
            }
        }

        float HomeStateSearchbarTargetPosY => -WelcomeRegionEndY;
        float HomeStateSearchbarTargetHeight => CalculateSearchbarRegionHeightInHomeState();

        float SearchStateSearchbarTargetPosY => SEARCHRESULTS_SEARCHBAR_REGION_POS_Y;
        float SearchStateSearchbarTargetHeight => SEARCHRESULTS_SEARCHBAR_REGION_HEIGHT;

        /// <summary>
        /// True from PlayTransitionAnimation until StopStateAnimation clears the coroutine.
        /// </summary>
        bool IsWithinStateAnimation => _stateAnimationCoroutine != null;
        #endregion

        void OnCatalogUpdate()
        {
            _categoryFilterBar.OnCatalogUpdate();

            // While hidden, only the filter bar refreshes its categories. Show resets the state and
            // refreshes the marketing items anyway.
            if (!IsShown) {
                return;
            }

            // Empties the grid with an empty query and forces Home without animation;
            // UpdateProductPanel below then works on the emptied result list.
            _searchResultGrid.FeedSearchResults(string.Empty, new List<ProductLiquidGridItemData>());
            SetState(DownloadScreenState.Home, false);

            _marketingModule.UpdateMarketingItems();
            _dropdownSearchbar.ClearSearchbar(false);
            UpdateProductPanel();
        }


        /// <summary>
        /// Reported as the screen kind in the tracking calls above.
        /// </summary>
        public override ContentScreenKind ScreenKind => ContentScreenKind.Download;

        /// <summary>
        /// Exposes the animator sources of the grid and the marketing module.
        /// </summary>
        public IProductAnimatorSource SearchAnimatorSource => _searchResultGrid.ProductAnimatorSource;
        public IProductAnimatorSource NewsAnimatorSource => _marketingModule.ProductAnimatorSource;
    }
}
