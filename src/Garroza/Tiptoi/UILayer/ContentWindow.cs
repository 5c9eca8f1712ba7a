/*
 * Builds the window's content screens and overlays from prefab lists and manages which screen is
 * shown and which overlay covers it. InstantiateChildren must run first, because it creates the
 * two kind-keyed maps that Wake, Init, Localize and every lookup read. Wake then hands specific
 * instances to the registrables and wakes them, and Init prepares the Download, Catalog and Pen
 * screens. ShowScreen cross-fades from the current screen to the target with the TransitScreen
 * coroutine, moving both between the inactive, transition and active containers. ShowOverlay moves
 * an overlay into the active container and fades the current screen out, and HideOverlay fades the
 * screen back in. The transition and fade coroutines share one progress counter, so
 * InterruptAnimations settles both before a new screen change starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    /// <inheritdoc />
    /// <summary>
    /// Content area of the frame window that displays different kinds of contents (e.g. screens,
    /// overlays)
    /// </summary>
    public class ContentWindow : UIElement
    {
        #region Backing fields

        /// <summary>
        /// Parent of the displayed screen once its transition has completed.
        /// </summary>
        [InjectedComponent(true)] [SerializeField]
        private Transform _activeScreenContainer;

        /// <summary>
        /// Parent of every screen when it is instantiated, and of each outgoing screen after its
        /// transition completes.
        /// </summary>
        [InjectedComponent(true)] [SerializeField]
        private Transform _inactiveScreensContainer;

        /// <summary>
        /// Shown overlays are moved here one frame after ShowOverlay is called.
        /// </summary>
        [InjectedComponent(true)] [SerializeField]
        private Transform _activeOverlayContainer;

        /// <summary>
        /// Parent of every overlay when it is instantiated, and of each overlay again after its
        /// hide animation finishes.
        /// </summary>
        [InjectedComponent(true)] [SerializeField]
        private Transform _inactiveOverlaysContainer;

        /// <summary>
        /// Both the incoming and the outgoing screen sit here while they cross-fade.
        /// </summary>
        [InjectedComponent(true)] [SerializeField]
        private Transform _transitionScreensContainer;

        /// <summary>
        /// Each instance's own ScreenKind becomes its map key, so list order does not matter, but
        /// two prefabs with the same kind make Dictionary.Add throw.
        /// </summary>
        [Space] [InjectedAsset(true)] [SerializeField]
        private List<GameObject> _contentScreenPrefabs;

        /// <summary>
        /// Keyed by each instance's OverlayKind; a repeated kind makes Dictionary.Add throw.
        /// </summary>
        [InjectedAsset(true)] [SerializeField] private List<GameObject> _contentOverlayPrefabs;

        /// <summary>
        /// Switched on while an overlay is being shown, and off when a screen is shown or an
        /// overlay is hidden with the screen faded back in.
        /// </summary>
        [Space] [InjectedComponent(true)] [SerializeField]
        private GameObject _overlayInteractionBlocker;

        /// <summary>
        /// None means no screen is active, in which case GetCurrentScreen returns null.
        /// </summary>
        [Inline(false)] [SerializeField] private ContentScreenKind _activeScreenKind;

        /// <summary>
        /// Screen fading in during a transition; the In* setters do nothing while this is empty.
        /// </summary>
        private Optional<ContentScreen> _inTransitionScreen = Optional<ContentScreen>.Empty();
        /// <summary>
        /// Screen fading out during a transition; empty when there was no previous screen.
        /// </summary>
        private Optional<ContentScreen> _outTransitionScreen = Optional<ContentScreen>.Empty();
        /// <summary>
        /// Kept so that CompleteTransition can stop an unfinished transition.
        /// </summary>
        private Optional<Coroutine> _transitionCoroutine = Optional<Coroutine>.Empty();
        /// <summary>
        /// Handle of the running FadeCurrentScreen, so the next fade or an interruption can stop it
        /// first.
        /// </summary>
        private Optional<Coroutine> _fadingCoroutine = Optional<Coroutine>.Empty();

        private Dictionary<ContentScreenKind, ContentScreen> _contentScreenByKind;
        private Dictionary<ContentOverlayKind, ContentOverlay> _contentOverlayByKind;
        /// <summary>
        /// Added to the progress counter once per frame, so a fade from 0 to 1 takes about five
        /// frames.
        /// </summary>
        private const float SCREEN_FADING_SPEED = 0.2f;
        
        #endregion

        #region Private fields

        /// <summary>
        /// Progress shared by TransitScreen and FadeCurrentScreen; each one resets it when it
        /// starts.
        /// </summary>
        private float _animationParameter;

        #endregion

        #region Public methods

        #region UI Lifecycle methods

        /// <summary>
        /// Instantiates child elements of the content window
        /// </summary>
        public void InstantiateChildren()
        {
            // Screens are created before overlays; both maps must exist before Wake or Init is
            // called.
            CreateContentScreens();
            CreateContentOverlays();
        }

        /// <summary>
        /// Requires the Audio, Pen, Download, Catalog and ProductDetail kinds in the maps, or the
        /// lookups throw KeyNotFoundException. Audio, Pen and ProductDetail are registered with
        /// both registrables, while Download and Catalog go to the pen registrable only.
        /// </summary>
        public void Wake(
            ISearchEngineAccess searchEngineAccess, 
            IPenInstallRequestHandler penInstallRequestHandler, 
            IPenDisplayRegistrable penDisplayRegistrable,
            IPenConfigurationHandler penConfigurationHandler,
            IUserDisplayRegistrable userDisplayRegistrable,
            IUserAccountManager userAccountManager)
        {
            userDisplayRegistrable.RegisterAudioScreen(_contentScreenByKind[ContentScreenKind.Audio] as AudioScreen);
            userDisplayRegistrable.RegisterPenScreen(_contentScreenByKind[ContentScreenKind.Pen] as PenScreen);
            userDisplayRegistrable.RegisterProductDetailOverlay(_contentOverlayByKind[ContentOverlayKind.ProductDetail] as ProductDetailOverlay);
            penDisplayRegistrable.RegisterDownloadScreen(_contentScreenByKind[ContentScreenKind.Download] as DownloadScreen);
            penDisplayRegistrable.RegisterCatalogScreen(_contentScreenByKind[ContentScreenKind.Catalog] as CatalogScreen);
            penDisplayRegistrable.RegisterAudioScreen(_contentScreenByKind[ContentScreenKind.Audio] as AudioScreen);
            penDisplayRegistrable.RegisterPenScreen(_contentScreenByKind[ContentScreenKind.Pen] as PenScreen);
            penDisplayRegistrable.RegisterProductDetailOverlay(_contentOverlayByKind[ContentOverlayKind.ProductDetail] as ProductDetailOverlay);
            penDisplayRegistrable.RegisterTutorialOverlay();
            // Children are woken only after every registration is done.
            WakeChildren(searchEngineAccess, penInstallRequestHandler, penDisplayRegistrable, penConfigurationHandler, userAccountManager);
        }

        /// <summary>
        /// ProductDetail, Account, Settings and Tutorial receive OnCloseOverlayInput, so their
        /// close input hides them and fades the screen back in. WebView, TutorialPrompt and
        /// WifiPenPrompt get no close callback.
        /// </summary>
        private void WakeChildren(
            ISearchEngineAccess searchEngineAccess,
            IPenInstallRequestHandler penInstallRequestHandler,
            IPenDisplayRegistrable penDisplayRegistrable,
            IPenConfigurationHandler penConfigurationHandler,
            IUserAccountManager userAccountManager)
        {
            (_contentScreenByKind[ContentScreenKind.Pen] as PenScreen).Wake(penConfigurationHandler);
            (_contentScreenByKind[ContentScreenKind.Help] as HelpScreen).Wake();
            (_contentScreenByKind[ContentScreenKind.Audio] as AudioScreen).Wake(searchEngineAccess);
            (_contentScreenByKind[ContentScreenKind.Download] as DownloadScreen).Wake(searchEngineAccess, penInstallRequestHandler);
            (_contentScreenByKind[ContentScreenKind.Catalog] as CatalogScreen).Wake(searchEngineAccess, penInstallRequestHandler);
            (_contentOverlayByKind[ContentOverlayKind.ProductDetail] as ProductDetailOverlay).Wake(OnCloseOverlayInput, penInstallRequestHandler);
            (_contentOverlayByKind[ContentOverlayKind.Account] as AccountOverlay).Wake(userAccountManager, OnCloseOverlayInput);
            (_contentOverlayByKind[ContentOverlayKind.Settings] as SettingsOverlay).Wake(OnCloseOverlayInput);
            (_contentOverlayByKind[ContentOverlayKind.Tutorial] as TutorialOverlay).Wake(OnCloseOverlayInput);
            (_contentOverlayByKind[ContentOverlayKind.WebView] as WebViewOverlay).Wake();
            (_contentOverlayByKind[ContentOverlayKind.TutorialPrompt] as TutorialPromptOverlay).Wake();
            (_contentOverlayByKind[ContentOverlayKind.WifiPenPrompt] as WifiPenPromptOverlay).Wake();
        }

        /// <summary>
        /// Initializes the window (and its child screens and overlays) with their initial data.
        /// Should be called before the window is displayed.
        /// Child contents are not activated by this method.
        /// </summary>
        public void Init()
        {
            // Only the Download, Catalog and Pen screens take initial data here.
            InitChildren();
        }

        /// <summary>
        /// Localizes the contents of all child screens and overlays.
        /// </summary>
        public void Localize()
        {
            // Covers every instantiated screen and overlay, not only the ones woken or
            // initialized.
            foreach (var screen in this._contentScreenByKind.Values)
            {
                screen.Localize();
            }

            foreach (var overlay in this._contentOverlayByKind.Values)
            {
                overlay.Localize();
            }
        }
        
        /// <summary>
        /// A screen of a different type under one of these kinds makes the as-cast yield null and
        /// the Init call throw.
        /// </summary>
        private void InitChildren()
        {
            (_contentScreenByKind[ContentScreenKind.Download] as DownloadScreen).Init();
            (_contentScreenByKind[ContentScreenKind.Catalog] as CatalogScreen).Init();
            (_contentScreenByKind[ContentScreenKind.Pen] as PenScreen).Init();
        }

        #endregion

        /// <summary>
        /// Instantiates and outputs all prefabs known to this content window
        /// </summary>
        private void CreateContentScreens()
        {
            // A new map is built on each call.
            _contentScreenByKind = new Dictionary<ContentScreenKind, ContentScreen>();

            for (int i = 0; i < _contentScreenPrefabs.Count; i++)
            {
                GameObject currentPrefab = _contentScreenPrefabs[i];

                // Screen is instantiated inactive, so that it can be deactivated on app launch until
                // transiting-in to screen (in case it was the last active screen).
                ContentScreen instantiatedScreen =
                    GameObjectUtils.InstantiateFromPrefabAndGetComponent<ContentScreen>(currentPrefab, this._inactiveScreensContainer,
                    false, currentPrefab.name);

                // Registered before the screen builds its own children.
                _contentScreenByKind.Add(instantiatedScreen.ScreenKind, instantiatedScreen);
                
                instantiatedScreen.InstantiateChildren();
            }
        }

        private void CreateContentOverlays()
        {
            _contentOverlayByKind = new Dictionary<ContentOverlayKind, ContentOverlay>();

            // The query is lazy, so each prefab is instantiated as the loop reaches it.
            foreach (var contentOverlay in from currentPrefab in _contentOverlayPrefabs
                let contentOverlay = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ContentOverlay>(currentPrefab,
                    _inactiveOverlaysContainer, false, currentPrefab.name)
                select contentOverlay)
            {
                _contentOverlayByKind.Add(contentOverlay.OverlayKind, contentOverlay);
            }
        }

        /// <summary>
        /// Displays the specified content screen (if it isn't already displayed), and releases the
        /// possibly currently displayed screen
        /// </summary>
        public void ShowScreen(ContentScreenKind screenKind, Optional<ContentScreenData> data)
        {
            // Unknown kinds are ignored before any overlay or animation state changes.
            if (!_contentScreenByKind.ContainsKey(screenKind))
            {
                return;
            }

            // Overlays are hidden without fading the screen in, and pending animations are
            // settled, so the new transition starts from final alpha values and parents.
            WebViewController.Hide();
            HideAllOverlays();
            InterruptAnimations();

            // Re-showing the active screen only undoes an overlay fade: if its alpha is not 1, it
            // fades back in and no transition runs.
            if (_activeScreenKind == screenKind)
            {
                // Show current active screen if it's not visible
                if (GetCurrentScreen().CanvasGroup.alpha != 1)
                {
                    _fadingCoroutine = Optional<Coroutine>.Of(StartCoroutine(FadeCurrentScreen(true)));
                    _overlayInteractionBlocker.SetActive(false);
                }

                return;
            }

            // Captured before _activeScreenKind changes, because GetCurrentScreen reads that
            // field.
            Optional<ContentScreen> currentScreen = Optional<ContentScreen>.OfNullable(GetCurrentScreen());

            // A new screen is transited in and the possibly currently active one is transited out
            ContentScreen targetScreen = _contentScreenByKind[screenKind];
            // Set right away, so IsScreenActive and GetCurrentScreen report the target kind during
            // the cross-fade.
            _activeScreenKind = screenKind;
            _overlayInteractionBlocker.SetActive(false);
            TiptoiUILayer.Scripts.Runtime.Utils.Tracking.TrackingManager.OpenedView(screenKind);

            // Assigned before the coroutine calls Show on the target, one frame later.
            targetScreen.Data = data;
            _transitionCoroutine = Optional<Coroutine>.Of(StartCoroutine(TransitScreen(targetScreen,
                currentScreen.IsPresent ? currentScreen.Get() : null)));
        }

        /// <summary>
        /// Returns null only for None; any other kind must be a map key.
        /// </summary>
        public ContentScreen GetCurrentScreen()
        {
            if (_activeScreenKind != ContentScreenKind.None)
            {
                return _contentScreenByKind[_activeScreenKind];
            }

            return null;
        }

        public void SelectDownloadSearchbar()
        {
            if (IsScreenActive(ContentScreenKind.Download))
            {
                (_contentScreenByKind[ContentScreenKind.Download] as DownloadScreen).SelectSearchbar();
            }
        }

        /// <summary>
        /// Unlike ShowScreen, this throws for a kind with no screen.
        /// </summary>
        public ContentScreen GetScreenByKind(ContentScreenKind kind)
        {
            return _contentScreenByKind[kind];
        }

        public bool IsScreenActive(ContentScreenKind screenKind)
        {
            return _activeScreenKind == screenKind;
        }

        /// <summary>
        /// Waits one frame, then moves both screens into the transition container, calls Hide and
        /// Show, and cross-fades. It ends with CompleteTransition, which also runs early if
        /// InterruptAnimations cuts in.
        /// </summary>
        private IEnumerator TransitScreen(ContentScreen screenToShow, ContentScreen screenToHide)
        {
            _inTransitionScreen = Optional<ContentScreen>.OfNullable(screenToShow);
            _outTransitionScreen = Optional<ContentScreen>.OfNullable(screenToHide);
            yield return null;

            InTransitionGroupAlpha = 0;
            OutTransitionGroupAlpha = 1;
            _animationParameter = 0;

            InTransitionGroupParent = _transitionScreensContainer;
            OutTransitionScreenParent = _transitionScreensContainer;

            InTransitionGroupInteractable = false;
            OutTransitionGroupInteractable = false;

            if (screenToHide != null)
            {
                screenToHide.Hide();
            }

            screenToShow.Show();

            // With the parameter at 0.4, the incoming alpha is 0.4 and the outgoing alpha is 0.6.
            // The loop exits once the parameter passes 1, and CompleteTransition then snaps the
            // alphas to exactly 1 and 0.
            while (_animationParameter <= 1)
            {
                InTransitionGroupAlpha = _animationParameter;
                OutTransitionGroupAlpha = 1 - _animationParameter;
                _animationParameter += SCREEN_FADING_SPEED;
                yield return null;
            }

            CompleteTransition();
        }

        /// <summary>
        /// Acts on whichever screen is current when the coroutine starts, and ends at once if there
        /// is none.
        /// </summary>
        private IEnumerator FadeCurrentScreen(bool isFadeIn)
        {
            ContentScreen fadingScreen = GetCurrentScreen();
            if (fadingScreen == null)
            {
                yield break;
            }

            CanvasGroup fadingGroup = fadingScreen.CanvasGroup;
            yield return null;

            fadingGroup.alpha = isFadeIn ? 0 : 1;
            fadingGroup.interactable = false;

            // A fade-out starts at -2, so 1 minus the parameter stays at or above 1 for about ten
            // frames, and the screen visibly fades only over the last five or so. A fade-in starts
            // at 0 and fades straight away.
            _animationParameter = isFadeIn ? 0 : -2;
            while (_animationParameter <= 1)
            {
                fadingGroup.alpha = isFadeIn ? _animationParameter : 1 - _animationParameter;
                _animationParameter += SCREEN_FADING_SPEED;
                yield return null;
            }

            // Snaps to the exact end value, and leaves the screen interactable only after a
            // fade-in.
            fadingGroup.alpha = isFadeIn ? 1 : 0;
            fadingGroup.interactable = isFadeIn;
            _fadingCoroutine = Optional<Coroutine>.Empty();
        }

        /// <summary>
        /// A running transition is finished rather than abandoned, so both screens end in their
        /// final containers with their completion callbacks called.
        /// </summary>
        private void InterruptAnimations()
        {
            if (_inTransitionScreen.IsPresent || _outTransitionScreen.IsPresent)
            {
                CompleteTransition();
            }

            if (_fadingCoroutine.IsPresent)
            {
                StopCoroutine(_fadingCoroutine.Get());
                _fadingCoroutine = Optional<Coroutine>.Empty();
            }
        }

        /// <summary>
        /// Can run both from InterruptAnimations and at the end of TransitScreen. The setters skip
        /// any empty side, so a transition with no outgoing screen completes normally.
        /// </summary>
        private void CompleteTransition()
        {
            if (_transitionCoroutine.IsPresent)
            {
                StopCoroutine(_transitionCoroutine.Get());
            }

            InTransitionGroupAlpha = 1;
            OutTransitionGroupAlpha = 0;

            InTransitionGroupParent = _activeScreenContainer;
            OutTransitionScreenParent = _inactiveScreensContainer.transform;

            InTransitionGroupInteractable = true;
            OutTransitionGroupInteractable = false;

            // The completion callbacks run after the alpha, parent and interactable state are
            // final.
            if (_inTransitionScreen.IsPresent)
            {
                _inTransitionScreen.Get().OnTransitingInComplete();
            }

            if (_outTransitionScreen.IsPresent)
            {
                _outTransitionScreen.Get().OnTransitingOutComplete();
            }

            // Cleared so that a later InterruptAnimations sees no pending transition.
            _inTransitionScreen = Optional<ContentScreen>.Empty();
            _outTransitionScreen = Optional<ContentScreen>.Empty();
            _transitionCoroutine = Optional<Coroutine>.Empty();
        }
        
        #endregion

        #region Screen transiting utiliy methods

        /// <summary>
        /// The setters below act only while the matching transition screen is present. SetParent
        /// with false keeps each screen's local layout values.
        /// </summary>
        private Transform InTransitionGroupParent
        {
            set
            {
                if (_inTransitionScreen.IsPresent)
                {
                    _inTransitionScreen.Get().transform.SetParent(value, false);
                }
            }
        }
        
        private float InTransitionGroupAlpha
        {
            set
            {
                if (_inTransitionScreen.IsPresent)
                {
                    _inTransitionScreen.Get().CanvasGroup.alpha = value;
                }
            }
        }
        
        private bool InTransitionGroupInteractable
        {
            set
            {
                if (_inTransitionScreen.IsPresent)
                {
                    _inTransitionScreen.Get().CanvasGroup.interactable = value;
                }
            }
        }
        
        private Transform OutTransitionScreenParent
        {
            set
            {
                if (_outTransitionScreen.IsPresent)
                {
                    _outTransitionScreen.Get().transform.SetParent(value, false);
                }
            }
        }
        
        private float OutTransitionGroupAlpha
        {
            set
            {
                if (_outTransitionScreen.IsPresent)
                {
                    _outTransitionScreen.Get().CanvasGroup.alpha = value;
                }
            }
        }
        
        private bool OutTransitionGroupInteractable
        {
            set
            {
                if (_outTransitionScreen.IsPresent)
                {
                    _outTransitionScreen.Get().CanvasGroup.interactable = value;
                }
            }
        }
        
        #endregion

        #region Content overlay methods

        /// <summary>
        /// Hides the web view unless the web view overlay itself is requested, and hides every
        /// other overlay without fading the screen. The new data is applied even when the target is
        /// already shown, and that case returns early. Otherwise the blocker goes on, and one frame
        /// later the overlay is reparented and shown while the current screen fades out.
        /// </summary>
        public void ShowOverlay(ContentOverlayKind targetOverlayKind, ContentOverlayData data, Action onShowingCompleted = null)
        {
            if (targetOverlayKind != ContentOverlayKind.WebView)
            {
                WebViewController.Hide();
            }
            HideAllOverlays(targetOverlayKind);

            ContentOverlay targetOverlay = _contentOverlayByKind[targetOverlayKind];
            targetOverlay.SetData(data);

            if (targetOverlay.IsShown)
            {
                return;
            }

            _overlayInteractionBlocker.SetActive(true);
            UpdateManager.Instance.WaitOneFrameThen(delegate
            {
                targetOverlay.transform.SetParent(_activeOverlayContainer, false);
                targetOverlay.Show(() =>
                {
                    // The completion callback fires only if a screen is active when showing
                    // finishes.
                    if (_activeScreenKind != ContentScreenKind.None) onShowingCompleted?.Invoke();
                });

                // A running fade is stopped first, so two fades never drive the same counter.
                if (_fadingCoroutine.IsPresent) StopCoroutine(_fadingCoroutine.Get());
                _fadingCoroutine = Optional<Coroutine>.Of(StartCoroutine(FadeCurrentScreen(false)));
            } );
            
        }

        /// <summary>
        /// Passes false so the screen is not faded in per overlay. With the default None, nothing
        /// is skipped unless None is itself a key.
        /// </summary>
        public void HideAllOverlays(ContentOverlayKind exceptKind = ContentOverlayKind.None)
        {
            foreach (var overlay in _contentOverlayByKind)
            {
                if (overlay.Key != exceptKind)
                {
                    HideOverlay(overlay.Key, false);
                }
            }
        }

        /// <summary>
        /// With showActiveScreen true, the screen fades in and the blocker turns off even if the
        /// overlay was not shown. Reparenting and the notifications wait for the overlay's hide
        /// animation.
        /// </summary>
        public void HideOverlay(ContentOverlayKind targetOverlayKind, bool showActiveScreen = true)
        {
            if (showActiveScreen)
            {
                if (_fadingCoroutine.IsPresent) StopCoroutine(_fadingCoroutine.Get());
                _fadingCoroutine = Optional<Coroutine>.Of(StartCoroutine(FadeCurrentScreen(true)));
                _overlayInteractionBlocker.SetActive(false);
            }

            ContentOverlay targetOverlay = _contentOverlayByKind[targetOverlayKind];

            if (targetOverlay.IsShown)
            {
                targetOverlay.Hide(() =>
                {
                    // The one-argument SetParent keeps world position, unlike the other
                    // reparenting calls here.
                    targetOverlay.transform.SetParent(_inactiveOverlaysContainer);
                    ContentScreen currentScreen = GetCurrentScreen();
                    if (currentScreen != null) currentScreen.OnCoveringOverlayHidden();
                    AppController.Instance.NavigationDivision.OnOverlayHidden(targetOverlayKind);
                });
            }
        }

        /// <summary>
        /// Close input from an overlay always fades the current screen back in.
        /// </summary>
        private void OnCloseOverlayInput(ContentOverlayKind kind)
        {
            HideOverlay(kind);
        }

        public ContentOverlay GetOverlayByKind(ContentOverlayKind kind)
        {
            return _contentOverlayByKind[kind];
        }

        /// <summary>
        /// Returns the first shown overlay in map enumeration order, or null if none is shown.
        /// </summary>
        public ContentOverlay ActiveOverlay =>
            this._contentOverlayByKind.Values.ToList().Where(o => o.IsShown).FirstOrDefault();

        #endregion

        #region Generic connection interfaces

        /// <summary>
        /// Language switcher of the settings overlay
        /// </summary>
        public ILanguageSwitcher LanguageSwitcher => (this._contentOverlayByKind[ContentOverlayKind.Settings] as SettingsOverlay).LanguageSwitcher;

        /// <summary>
        /// Interface for registering product animator source from Download > Search
        /// </summary>
        public IProductAnimatorSource DownloadSearchProductAnimatorSource => (this._contentScreenByKind[ContentScreenKind.Download] as DownloadScreen).SearchAnimatorSource;

        /// <summary>
        /// Interface for registering product animator source from Download > News
        /// </summary>
        public IProductAnimatorSource DownloadNewsProductAnimatorSource => (this._contentScreenByKind[ContentScreenKind.Download] as DownloadScreen).NewsAnimatorSource;

        /// <summary>
        /// Interface for registering product animator source from Catalog screen
        /// </summary>
        public IProductAnimatorSource CatalogScreenProductAnimatorSource => (this._contentScreenByKind[ContentScreenKind.Catalog] as CatalogScreen).ProductAnimatorSource;

        /// <summary>
        /// Interface for registering product animator source from Pen Overview screen
        /// </summary>
        public IProductAnimatorSource PenScreenProductAnimatorSource => (this._contentScreenByKind[ContentScreenKind.Pen] as PenScreen).ProductAnimatorSource;

        /// <summary>
        /// Interface for registering product animator source from Audio Overview screen
        /// </summary>
        public IProductAnimatorSource AudioScreenProductAnimatorSource => (this._contentScreenByKind[ContentScreenKind.Audio] as AudioScreen).ProductAnimatorSource;

        /// <summary>
        /// Interface for registering product animator source from Product Details Overlay
        /// </summary>
        public IProductAnimatorSource DetailOverlayProductAnimatorSource => this._contentOverlayByKind[ContentOverlayKind.ProductDetail] as ProductDetailOverlay;
        
        #endregion
    }
}
