/*
 * Builds and coordinates the main UI layer. It creates the content window, control frame, bootup
 * and popup covers, product animator and language selection from prefabs. It then wakes them with
 * the services passed down from UserInterfaceController and creates the MainUI singleton that
 * points back to this controller. The calls must come in the order InstantiateChildren, Wake,
 * Init, with Localize later as needed. After that it acts as a facade: bootup steps switch covers
 * and the control frame, screen and overlay requests go to the content window, popups go to the
 * popup cover, and navigation and resize events are handed up to the owning controller.
 */
using System;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.Bootup.LanguageInit;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// The control frame receives this instance as its IControlFrameAuthority in WakeChildren.
    /// </summary>
    public class MainUIViewController : ViewController, IControlFrameAuthority
    {
        /// <summary>
        /// The resize listener is given OnDimensionsChanged in WakeChildren, so it reports nothing
        /// before Wake.
        /// </summary>
        [InjectedComponent(true)] [SerializeField] private CanvasResizeListener _resizeListener;

        [Space]
        [InjectedAsset    (true)] [SerializeField] private GameObject        _controlFramePrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _contentWindowPrefab;

        [InjectedAsset    (true)] [SerializeField] private GameObject        _bootupCoverPrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _popupCoverPrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _productAnimatorPrefab;
        [InjectedAsset    (true)] [SerializeField] private GameObject        _languageSelectionPrefab;

        // Components

        private ControlFrame        _controlFrame;
        private ContentWindow       _contentWindow;
        private PopupCover          _popupCover;
        private BootupCover         _bootupCover;
        private ProductAnimator     _productAnimator;
        /// <summary>
        /// This is set in InstantiateChildren and used for the bootup language-selection step.
        /// </summary>
        public LanguageSelection    LanguageSelection { get; private set; }

        // Misc
        private IMainUIViewControllerAuthority _userInterfaceController;
        /// <summary>
        /// This copies the inherited Camera during Wake, so it is null before Wake.
        /// </summary>
        public Camera CameraInstance { get; private set; }
        /// <summary>
        /// This is created in WakeChildren. OnSettingsButtonClicked and
        /// TryCloseLicenseDependendScreens use it, so they need Wake to have run.
        /// </summary>
        private MainUI _mainUI;
        private OnStartDownload _onStartDownload;

        #region InstantiateChildren

        public void InstantiateChildren()
        {
            _contentWindow   = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ContentWindow>  (_contentWindowPrefab, _viewElementsContainer, false, "ContentWindow");
            _controlFrame    = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ControlFrame>   (_controlFramePrefab,  _viewElementsContainer, false, "ControlFrame");
            _bootupCover     = GameObjectUtils.InstantiateFromPrefabAndGetComponent<BootupCover>    (_bootupCoverPrefab,   _viewElementsContainer, false, "BootupCover");
            _popupCover      = GameObjectUtils.InstantiateFromPrefabAndGetComponent<PopupCover>     (_popupCoverPrefab,    _viewElementsContainer, false, "PopupCover");
            _productAnimator = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ProductAnimator>(_productAnimatorPrefab, _viewElementsContainer, false, "ProductAnimator");
            LanguageSelection = GameObjectUtils.InstantiateFromPrefabAndGetComponent<LanguageSelection>(_languageSelectionPrefab, _viewElementsContainer, false, "LanguageSelection");

            // Only the control frame, content window and popup cover have nested children to
            // build. WakeChildren wakes all of them, so this method must run before Wake.
            _controlFrame .InstantiateChildren();
            _contentWindow.InstantiateChildren();
            _popupCover   .InstantiateChildren();
        }

        #endregion

        #region Wake

        public void Wake(
            IMainUIViewControllerAuthority userInterfaceController,
            ISearchEngineAccess searchEngineAccess,
            INavigationBarBackground navigationBarBackground,
            IPenDisplayRegistrable penDisplayRegistrable,
            IPenConfigurationHandler penConfigurationHandler,
            IPenInstallRequestHandler penInstallRequestHandler,
            IUserDisplayRegistrable userDisplayRegistrable,
            IUserAccountManager userAccountManager)
        {
            // This is stored first, because OnNavigationBarButtonClicked and OnDimensionsChanged
            // forward to it.
            _userInterfaceController = userInterfaceController;
            CameraInstance = Camera;

            // base.Wake calls LayoutWithinHierarchy, so the canvas plane distance is set before
            // any child wakes.
            base.Wake();

            WakeChildren(searchEngineAccess, navigationBarBackground, penDisplayRegistrable, penConfigurationHandler, penInstallRequestHandler, userDisplayRegistrable, userAccountManager);
        }

        private void WakeChildren(
            ISearchEngineAccess searchEngineAccess,
            INavigationBarBackground navigationBarBackground,
            IPenDisplayRegistrable penDisplayRegistrable,
            IPenConfigurationHandler penConfigurationHandler,
            IPenInstallRequestHandler penInstallRequestHandler,
            IUserDisplayRegistrable userDisplayRegistrable,
            IUserAccountManager userAccountManager)
        {
            // The resize callback is registered before the children wake.
            _resizeListener.Wake(OnDimensionsChanged);

            _contentWindow  .Wake(searchEngineAccess, penInstallRequestHandler, penDisplayRegistrable, penConfigurationHandler, userDisplayRegistrable, userAccountManager);
            // Unlike the content window, the control frame receives this controller itself as its
            // authority.
            _controlFrame   .Wake(this, penDisplayRegistrable, navigationBarBackground, userDisplayRegistrable, userAccountManager);
            _popupCover     .Wake();
            _bootupCover    .Wake();
            LanguageSelection.Wake();

            // The product animator is woken after the content window and control frame. Its
            // sources are read from the content window's screens and overlay, and its destination
            // from the control frame.
            _productAnimator.Wake
            (
                _contentWindow.DownloadSearchProductAnimatorSource,
                _contentWindow.DownloadNewsProductAnimatorSource,
                _contentWindow.CatalogScreenProductAnimatorSource,
                _contentWindow.PenScreenProductAnimatorSource,
                _contentWindow.AudioScreenProductAnimatorSource,
                _contentWindow.DetailOverlayProductAnimatorSource,
                _controlFrame.ProductAnimatorDestination
            );

            // MainUI is created last and pointed back at this controller. MainUI.Instance is read
            // elsewhere, for example by TipToiTextMesh for its camera and by
            // UserInterfaceController to request screens.
            _mainUI = new MainUI();
            _mainUI.DeclareAsSingleton();
            _mainUI.ViewController = this;
        }

        #endregion

        #region Init

        public void Init()
        {
            InitChildren();
        }

        private void InitChildren()
        {
            // The control frame is initialised before the content window; nothing else is
            // initialised here.
            _controlFrame.Init();
            _contentWindow.Init();
        }

        #endregion

        #region Localize

        public void Localize()
        {
            // Shared category texts are localized first, then each child that shows text. The
            // product animator and language selection are not relocalized here.
            CategoryUtility.Localize();
            _contentWindow.Localize();
            _controlFrame.Localize();
            _bootupCover.Localize();
            _popupCover.Localize();
        }

        #endregion

        #region View / Resize

        public override void LayoutWithinHierarchy()
        {
            if(_UICanvas != null)
            {
                // This matches BackgroundUIViewController: the canvas is drawn _distanceToCamera
                // in front of the camera.
                _UICanvas.planeDistance = _distanceToCamera;
            }
            else
            {
                Debug.LogError("LayoutWithinHierarchy, canvas is null.");
            }
        }

        #endregion

        private LocalizationManager Localizer
        {
            get
            {
                return LocalizationManager.Instance;
            }
        }

        #region Frames / NavigationBar / Settings / Furbo

        private ControlFrame ControlFrame 
        { 
            get
            {
                return _controlFrame;
            }
        }

        private PopupCover PopupCover
        {
            get
            {
                return _popupCover;
            }
        }

        private BootupCover BootupCover
        {
            get
            {
                return _bootupCover;
            }
        }

        private ContentWindow ContentWindow
        {
            get
            {
                return _contentWindow;
            }
        }

        #endregion

        #region ControlFrame Event

        public void OnSettingsButtonClicked()
        {
            // This goes through MainUI rather than ContentWindow.ShowOverlay directly, with fresh
            // settings data and no completion callback.
            _mainUI.RequestShowOverlay(ContentOverlayKind.Settings, new SettingsOverlayData(), null);
        }

        #endregion

        #region NavigationBar Events

        public void OnNavigationBarButtonClicked(NavigationBarButtonKind kind)
        {
            // UserInterfaceController maps the button to a content screen and asks MainUI to show
            // it.
            _userInterfaceController.OnNavigationBarButtonClicked(kind);
        }

        #endregion

        #region UI Events

        private void OnDimensionsChanged()
        {
            // This ends in UserInterfaceController raising the static OnWindowResized event, which
            // moves the 3D sound waves.
            _userInterfaceController.OnCanvasDimensionsChanged();
        }

        #endregion

        #region BootupCover

        public void OnEnterBootup()
        {
            _bootupCover.Show();
        }

        /// <summary>
        /// The language selection replaces the bootup cover, and the control frame is deactivated
        /// while the language is picked.
        /// </summary>
        public void EnterBootupLanguageSelection()
        {
            LanguageSelection.Show();
            _bootupCover.Hide();
            _controlFrame.Active = false;
        }

        /// <summary>
        /// This reverses EnterBootupLanguageSelection. It also retracts the AccountWidget found
        /// under the control frame, passing false.
        /// </summary>
        public void ExitBootupLanguageSelection()
        {
            LanguageSelection.Hide();
            _bootupCover.Show();
            _controlFrame.Active = true;
            _controlFrame.GetComponentInChildren<AccountWidget>().Retract(false);
        }

        public void OnBootupComplete()
        { 
            // The Download screen is set up before the cover is hidden. This way it is already in
            // place when the cover disappears, and its search bar then gets focus.
            SetActiveScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
            _bootupCover.Hide();

            _contentWindow.SelectDownloadSearchbar();
        }

        public void UpdateBootupCoverProgress(float normalizedProgress)
        {
            _bootupCover.UpdateProgress(normalizedProgress);
        }

        #endregion

        #region ContentFrame

        public void SetActiveScreen(ContentScreenKind kind, Optional<ContentScreenData> data)
        {
            _controlFrame.OnSetActiveScreen(kind);
            ContentWindow.ShowScreen(kind, data);
        }

        /// <summary>
        /// Leaves the Pen and Audio screens by switching to Download. A popup explains the change
        /// unless the pen controller says the user chose to eject the pen. The two checks run one
        /// after the other.
        /// </summary>
        public void TryClosePenDependendScreens()
        {
            if (IsContentScreenActive(ContentScreenKind.Pen))
            {
                if(TiptoiServices.PenController.UserWantsToEjectPen == false) 
                {
                    _popupCover.EnqueuePopup(new OneButtonPopupData(
                        Localizer.Get("popup_pen_configuration_auto_close_head"), 
                        Localizer.Get("popup_pen_configuration_auto_close_message"),  
                        new PopupButtonData(Localizer.Get("popup_pen_configuration_auto_close_button"), null), 
                        null
                        , true));
                }
                SetActiveScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
            }

            if(IsContentScreenActive(ContentScreenKind.Audio)) 
            {
                if(TiptoiServices.PenController.UserWantsToEjectPen == false) 
                {
                    _popupCover.EnqueuePopup(new OneButtonPopupData(
                        Localizer.Get("popup_audio_screen_auto_close_head"), 
                        Localizer.Get("popup_audio_screen_auto_close_message"), 
                        new PopupButtonData(Localizer.Get("popup_audio_screen_auto_close_button"), null),
                        null
                        , true));
                }
                SetActiveScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
            }
        }
        
        /// <summary>
        /// Hides any visible web view, then leaves the Audio screen, or the Pen screen when its
        /// Audio tab is selected. This path always enqueues the popup and goes through
        /// MainUI.RequestShowScreen instead of SetActiveScreen.
        /// </summary>
        public void TryCloseLicenseDependendScreens()
        {
            if(WebViewController.IsVisible) 
            {
                WebViewController.Hide();
            }

            Action closeIfNeeded = () => { 
                // This reuses the audio-screen auto-close texts, and unlike
                // TryClosePenDependendScreens it passes false as the last popup argument.
                _popupCover.EnqueuePopup(new OneButtonPopupData(
                    Localizer.Get("popup_audio_screen_auto_close_head"), 
                    Localizer.Get("popup_audio_screen_auto_close_message"), 
                    new PopupButtonData(Localizer.Get("popup_audio_screen_auto_close_button"), null),
                    null
                    , false));
                _mainUI.RequestShowScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
            };

            if(IsContentScreenActive(ContentScreenKind.Audio)) 
            {    
                closeIfNeeded();
                // The return skips the Pen check once the Audio screen has been handled.
                return;
            }

            if(IsContentScreenActive(ContentScreenKind.Pen)) 
            {
                // The Pen screen is cast to PenScreen to read its selected tab. Only the Audio tab
                // counts as license-dependent here.
                if(((PenScreen) ContentWindow.GetScreenByKind(ContentScreenKind.Pen)).SelectedTabKind == InstalledProductsTabKind.Audio)
                {
                    closeIfNeeded();
                }
            }
        }
        
        public bool IsContentScreenActive(ContentScreenKind screenKind)
        {
            return _contentWindow.IsScreenActive(screenKind);
        }

        public void SelectDownloadSearchbar()
        {
            _contentWindow.SelectDownloadSearchbar();
        }

        #region ContentOverlay

        public void ShowOverlay(ContentOverlayKind overlayKind, ContentOverlayData data, Action onShowingCompleted)
        {
            ContentWindow.ShowOverlay(overlayKind, data, onShowingCompleted);
        }

        public void HideOverlay(ContentOverlayKind kind)
        {
            // Hiding happens only for a shown overlay, so calling this for a hidden one does
            // nothing.
            if(IsContentOverlayShown(kind))
            {
                ContentWindow.HideOverlay(kind, true);
            }
        } 

        public AccountOverlay GetAccountOverlay()
        {
            // The overlay registered for the Account kind is cast to AccountOverlay.
            return (AccountOverlay) ContentWindow.GetOverlayByKind(ContentOverlayKind.Account);
        }

        public bool IsContentOverlayShown(ContentOverlayKind kind)
        {
            // This reads IsShown directly from the result of GetOverlayByKind.
            return ContentWindow.GetOverlayByKind(kind).IsShown;
        }

        public ContentOverlay ActiveOverlay
        {
            get 
            { 
                return ContentWindow.ActiveOverlay;
            }
        }

        #endregion

        #endregion

        #region Popups

        public void ShowPopup(PopupData data)
        {
            _popupCover.EnqueuePopup(data);
        }
        
        public void HidePopup(PopupKind kind)
        {
            _popupCover.DequeuePopup(kind);
        }

        public void HideAllPopups() 
        {
            _popupCover.HideAllPopups();
        }

        public bool PopupIsShown(PopupKind kind)
        {
            return _popupCover.PopupIsShown(kind);
        }

        public bool PopupIsShown()
        {
            return _popupCover.HasActivePopup;
        }

        public void SetProgressPopupProgress(float normalizedProgress)
        {
            _popupCover.SetProgressPopupProgress(normalizedProgress);
        }

        public TwoButtonInputFieldPopup TwoButtonInputFieldPopup
        {
            get
            {
                // The as-cast gives null when no popup is active or the active popup is of another
                // type.
                return _popupCover.CurrentActivePopup as TwoButtonInputFieldPopup;
            }
        }

        #endregion

        public ILanguageSwitcher LanguageSwitcher
        {
            get
            {
                return _contentWindow.LanguageSwitcher;
            }
        }

        public ProductAnimator ProductAnimator
        {
            get
            {
                return _productAnimator;
            }
        }
    }
}
