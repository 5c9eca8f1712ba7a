/*
 * The root of the UI layer. It creates the localization, picture-loading and cursor managers and
 * the background UI, 3D background and main UI view controllers from prefabs under its own
 * transform. It then wakes them with the pen and user services and starts HighDpiSupport. It is
 * also the authority the main UI reports to: navigation clicks become MainUI screen requests, and
 * canvas resizes become the static OnWindowResized event. As the search access, it guards
 * SearchEngine queries. The calls come in the order InstantiateChildren, Wake, Init, with Localize
 * later.
 */
using System;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.Bootup.LanguageInit;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class UserInterfaceController : MonoBehaviour, IMainUIViewControllerAuthority, ISearchEngineAccess, IScrollHandler
    {
        public delegate void AppWindowEvent();
        /// <summary>
        /// This event is static, and it is raised only from OnCanvasDimensionsChanged.
        /// Background3DViewController subscribes in its Wake.
        /// </summary>
        public static event AppWindowEvent OnWindowResized;

        [InjectedComponent(true)] [SerializeField] private TiptoiEventSystem _eventSystem;

        [Space]
        [InjectedAsset    (true)] [SerializeField] private GameObject        _localizationManagerPrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _pictureLoadingManagerPrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _cursorManagerPrefab;

        [Space]
        [InjectedAsset    (true)] [SerializeField] private GameObject        _searchEnginePrefab;

        [Space]
        [InjectedAsset    (true)] [SerializeField] private GameObject        _backgroundUIViewControllerPrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _background3DViewControllerPrefab;

        [InjectedAsset    (true)] [SerializeField] private GameObject        _mainUIViewControllerPrefab;

        private LocalizationManager      _localizationManager;
        private PictureLoadingManager    _pictureLoadingManager;
        private CursorManager            _cursorManager;

        private BackgroundUIViewController _backgroundUIViewController;
        private Background3DViewController  _background3DViewController;

        private MainUIViewController _mainUIViewController;

        #region InstantiateChildren

        public void InstantiateChildren()
        {
            _localizationManager   = GameObjectUtils.InstantiateFromPrefabAndGetComponent<LocalizationManager>   (_localizationManagerPrefab,   transform, false, "LocalizationManager");
            _pictureLoadingManager = GameObjectUtils.InstantiateFromPrefabAndGetComponent<PictureLoadingManager> (_pictureLoadingManagerPrefab, transform, false, "PictureLoadingManager");
            _cursorManager         = GameObjectUtils.InstantiateFromPrefabAndGetComponent<CursorManager>         (_cursorManagerPrefab,         transform, false, "CursorManager");
            // The cursor manager is declared a singleton right after creation, ahead of the view
            // controllers.
            _cursorManager.DeclareAsSingleton();

            _backgroundUIViewController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<BackgroundUIViewController>(_backgroundUIViewControllerPrefab, transform, false, "BackgroundUIViewController");
            _background3DViewController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<Background3DViewController> (_background3DViewControllerPrefab, transform, false, "Background3DViewController");

            _mainUIViewController = GameObjectUtils.InstantiateFromPrefabAndGetComponent<MainUIViewController>(_mainUIViewControllerPrefab, transform, false, "MainUIViewController");

            // Only the background UI and main UI controllers build nested children. The 3D
            // background controller has none to build here.
            _backgroundUIViewController.InstantiateChildren();
            _mainUIViewController.InstantiateChildren();
        }

        #endregion

        #region Wake

        public void Wake()
        {
            // The main UI view controller is handed to the navigation division before any child is
            // woken.
            AppController.Instance.NavigationDivision.MainUiViewController = _mainUIViewController;
            // PenController fills the three pen interfaces and UserController the two user
            // interfaces.
            WakeChildren(TiptoiServices.PenController, TiptoiServices.PenController, TiptoiServices.PenController, TiptoiServices.UserController, TiptoiServices.UserController);
        }

        private void WakeChildren(
            IPenDisplayRegistrable penDisplayRegistrable,
            IPenConfigurationHandler penConfigurationHandler,
            IPenInstallRequestHandler penInstallRequestHandler,
            IUserDisplayRegistrable userDisplayRegistrable,
            IUserAccountManager userAccountManager)
        {
            // The managers and event system wake before the view controllers.
            _localizationManager.Wake();
            _pictureLoadingManager.Wake();
            _eventSystem.Wake();

            // This relies on InstantiateChildren having built the frame background; the value is
            // read before that controller's own Wake.
            var background        = _backgroundUIViewController.frameBackground.navigationBarBackground;

            _backgroundUIViewController.Wake();
            _background3DViewController.Wake();
            // This controller is passed twice, as the IMainUIViewControllerAuthority and as the
            // ISearchEngineAccess.
            _mainUIViewController      .Wake(this, this, background, penDisplayRegistrable, penConfigurationHandler, penInstallRequestHandler, userDisplayRegistrable, userAccountManager);
            // HighDpiSupport starts last and gets the canvas scalers of the background and main
            // canvases. The 3D view is sized through SetScale instead.
            HighDpiSupport.Wake(_background3DViewController, _backgroundUIViewController.Canvas.GetComponent<CanvasScaler>(), _mainUIViewController.Canvas.GetComponent<CanvasScaler>());
        }

        #endregion

        #region Init

        public void Init()
        {
            // The main UI is initialised before the cursor manager.
            _mainUIViewController.Init();
            _cursorManager.Init();
        }


        #endregion

        #region Localize

        public void Localize(LanguageKind languge)
        {
            // The preferred language is stored first, then the main UI relocalizes its children.
            _localizationManager.PreferredLanguage = languge;
            _mainUIViewController.Localize();
        }

        #endregion

        #region View

        public void OnCanvasDimensionsChanged()
        {
            // With no subscribers, the null-conditional call does nothing.
            OnWindowResized?.Invoke();
        }

        #endregion
        #region NavigationBar

        public void OnNavigationBarButtonClicked(NavigationBarButtonKind buttonKind)
        {
            // The button kind is mapped to a content screen, and the request goes through MainUI
            // with no screen data.
            ContentScreenKind targetContentScreen = NavigationBar.NavigationToContentScreen(buttonKind);
            MainUI.Instance.RequestShowScreen(targetContentScreen, Optional<ContentScreenData>.Empty());
        }

        #endregion

        public void OnScroll (PointerEventData eventData) 
        {
            // Scroll events that reach this object are passed on to MouseInputs.Scrolling.
            MouseInputs.Scrolling.OnScroll(eventData);
        }

        private SearchEngine SearchEngine
        {
            get
            {
                // The search engine is read from AppController on every access, not cached.
                return AppController.Instance.SearchEngine;
            }
        }

        public System.Collections.Generic.List<string> GetDropdownSearchSuggestions(String text, ProductSearchFilter filter) 
        {
            // When the engine is not ready or the text is invalid, the result is an empty list,
            // never null.
            if (SearchEngine.IsReadyToSearch && SearchEngine.SearchTextIsValid(text))
            {
                return SearchEngine.GetDropdownSuggestions(text, filter);
            }
            else
            {
                return new System.Collections.Generic.List<string>();
            }
        }

        public DetailedSearchResult GetDetailedSearchResult(String text, ContentScreenKind requestingScreen) 
        {
            
            if (SearchEngine.IsReadyToSearch && SearchEngine.SearchTextIsValid(text))
            {
                return SearchEngine.GetDetailedSearchResults(text, requestingScreen);
            }
            else
            {
                // The same guard gives a result built with null instead of a search.
                return new DetailedSearchResult(null);
            }
        }

        public BackgroundUIViewController BackgroundUiViewController
        {
            get
            {
                return _backgroundUIViewController;
            }
        }

        public ILanguageSwitcher LanguageSwitcher
        {
            get
            {
                return _mainUIViewController.LanguageSwitcher;
            }
        }
    }
}
