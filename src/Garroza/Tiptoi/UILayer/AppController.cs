/*
 * Runs the app through a small state machine held in CurrentState (Initialization, Bootup, Normal,
 * Reboot) and routes callbacks from the manager, pen and user services to the bootup division, the
 * main UI or the search engine, depending on that state. It implements the authority interfaces
 * that AppControllerInitialization hands to those services. EnterInitialization must run first;
 * OnInitializationComplete then starts bootup. A reboot chains a config download, a catalog
 * download and reindexing through the same callbacks, then restores the earlier state. Quit
 * requests are turned down while pen installs are queued or a critical pen process is running.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.UILayer.AppControl.Divisions;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using Language = Garroza.Tiptoi.Common.Language;

namespace Garroza.Tiptoi.UILayer
{
    public class AppController : MonoBehaviour, IManagerControllerAuthority, IPenControllerAuthority, IUserControllerAuthority, IUserInterfaceControllerAuthority
    {      
        /// <summary>
        /// Instantiated in EnterInitialization, and its AppControllerInitialization component is
        /// handed back to the caller through the out parameter.
        /// </summary>
        [Space]
        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _appControllerInitializationPrefab;

        /// <summary>
        /// Copied into the SearchEngine property by EnterInitialization.
        /// AppControllerInitialization.InstantiateUtils also writes that property, so whichever of
        /// the two runs later decides which instance is used.
        /// </summary>
        [Space]
        [InjectedComponent]
        [SerializeField]
        private SearchEngine _searchEngine;

        /// <summary>
        /// Stored by EnterReboot and invoked from OnIndexCatalogComplete when indexing finishes in
        /// the Reboot state.
        /// </summary>
        private OnComplete _onRebootComplete;
        /// <summary>
        /// Set once quitting has been cleared, so later wantsToQuit events pass without repeating
        /// the install and pen checks.
        /// </summary>
        private bool _isAllowedToQuit;
        /// <summary>
        /// The state to return to after a reboot.
        /// </summary>
        private AppState _stateBeforeReboot;


        //------------------
        // Public interface
        //------------------
        public void EnterInitialization(out AppControllerInitialization appControllerInitialization)
        {
            // The state is set first, so any callback fired during setup is routed as
            // Initialization, and no switch in this class acts on that state.
            CurrentState = AppState.Initialization;
            appControllerInitialization = 
                GameObjectUtils.InstantiateFromPrefabAndGetComponent<AppControllerInitialization>(_appControllerInitializationPrefab);
            
            // Returning false from this handler cancels Unity's quit; see
            // OnApplicationWantsToQuit.
            Application.wantsToQuit += OnApplicationWantsToQuit;
            SearchEngine = _searchEngine;
        }

        public void OnInitializationComplete(AppControllerInitialization appControllerInitialization)
        {
            Destroy(appControllerInitialization.gameObject);
            EnterAppBootup();
        }

        private void EnterAppBootup()
        {
            CurrentState = AppState.Bootup;
            MainUI.Instance.OnEnterBootup();
            BootupDivision.StartSequence();
        }

        public void OnAppBootupComplete()
        {
            CurrentState = AppState.Normal;
            MainUI.Instance.OnBootupComplete();
            NavigationDivision.OnBootupCompleted();
        }

        /// <summary>
        /// Starts the reboot chain. The config download leads to OnConfigDownloadComplete, which
        /// requests the catalog. OnCatalogDownloadComplete then requests indexing, and
        /// OnIndexCatalogComplete restores the saved state and calls onRebootComplete. That
        /// callback is invoked without a null check, so it must not be null.
        /// </summary>
        public void EnterReboot(OnComplete onRebootComplete)
        {
            _stateBeforeReboot = CurrentState;
            CurrentState = AppState.Reboot;
            _onRebootComplete = onRebootComplete;
            TiptoiServices.ManagerController.DownloadConfig();
        }

        public void RequestIndexing(Catalog targetCatalog)
        {
            Language language = TiptoiServices.ManagerController.GetLanguage();
            // When NeedsReindexing returns false, the completion path runs at once and
            // synchronously instead of waiting for the search engine.
            if (SearchEngine.NeedsReindexing(targetCatalog, language))
            {
                // The handlers are attached only for this run and are detached again in
                // OnIndexCatalogComplete.
                SearchEngine.OnIndexingProgress += OnIndexCatalogProgress;
                SearchEngine.OnIndexingComplete += OnIndexCatalogComplete;
                SearchEngine.IndexCatalog(targetCatalog, language);
            }
            else
            {
                // Calling the completion handler directly keeps one exit path for both cases; its
                // -= removals do nothing when no handler was attached.
                OnIndexCatalogComplete();
            }
        }

        private void OnIndexCatalogProgress(float progress)
        {
            // Progress is only shown during bootup; in the Reboot state it is dropped.
            switch (CurrentState)
            {
                case AppState.Bootup:
                    BootupDivision.OnIndexCatalogProgress(progress);
                    break;
            }
        }

        private void OnIndexCatalogComplete()
        {
            // Detaching first means the next indexing run starts with a clean set of
            // subscriptions.
            SearchEngine.OnIndexingProgress -= OnIndexCatalogProgress;
            SearchEngine.OnIndexingComplete -= OnIndexCatalogComplete;

            switch (CurrentState)
            {
                case AppState.Bootup:
                    BootupDivision.OnIndexCatalogComplete();
                    break;

                case AppState.Reboot:
                    // The state is restored before the callback runs, so any code the callback
                    // triggers sees the state from before the reboot, not Reboot.
                    CurrentState = _stateBeforeReboot;
                    _onRebootComplete();
                    break;
            }
        }

        public void OnConfigDownloadComplete(Config config)
        {
            switch (CurrentState)
            {
                case AppState.Bootup:
                    BootupDivision.OnConfigReceived(config);
                    break;

                case AppState.Reboot:
                    TiptoiServices.ManagerController.DownloadCatalog();
                    break;
            }
        }

        public void OnCatalogDownloadComplete(Catalog catalog)
        {
            // The catalog manager is updated in every state, before the step that depends on the
            // state.
            CatalogManager.Instance.UpdateCatalog(catalog);

            switch (CurrentState)
            {
                case AppState.Bootup:
                    BootupDivision.OnCatalogReceived(catalog);
                    break;

                case AppState.Reboot:
                    RequestIndexing(catalog);
                    break;
            }
        }
        

        public void OnPreloadPreviewImagesProgress(float progress)
        {
            if (CurrentState == AppState.Bootup)
            {
                BootupDivision.OnPreloadPreviewImagesProgress(progress);
            }
        }

        public void OnPreloadPreviewImagesComplete()
        {
            switch (CurrentState)
            {
                case AppState.Bootup:
                    BootupDivision.OnPreloadPreviewImagesComplete();
                    break;
            }
        }

        public void PerformPenStartupLanguageCheck()
        {
            LanguageDivision.PerformStartupLanguageCheck();
        }

        public void CancelPenStartupLanguageCheck()
        {
            LanguageDivision.CancelStartupLanguageCheck();
        }

        public void OnPenConnected()
        {
            WebViewController.Hide();
        }

        public void OnPenDisconnected(PenState stateBefore)
        {
            // A disconnect counts as finished pen startup only during bootup, and only when the
            // pen was in its Startup state. Every disconnect still hides the popup and closes
            // screens that depend on the pen.
            if (CurrentState == AppState.Bootup && stateBefore == PenState.Startup)
            {
                BootupDivision.OnPenStartupComplete();
            }
            MainUI.Instance.HidePopup();
            MainUI.Instance.TryClosePenDependendScreens();
        }

        public void OnPenError()
        {
            MainUI.Instance.TryClosePenDependendScreens();
            // The popup's only button hands control back to PenController.OnPenErrorPopupComplete.
            MainUI.Instance.ShowPopup(new OneButtonPopupData(Localizer.Get("popup_error_pen_connection_head"), Localizer.Get("popup_error_pen_connection_message"), 
                new PopupButtonData(Localizer.Get("popup_error_pen_connection_button"), TiptoiServices.PenController.OnPenErrorPopupComplete)));
        }

        public void OnUserLoggedOut()
        {
            MainUI.Instance.TryCloseLicenseDependendScreens();
        }

        public void RequestApplicationQuit()
        {
            Application.Quit();
        }


        //------------
        // Quit logic
        //------------ 

        private bool OnApplicationWantsToQuit()
        {
            // Passes at once after FirmwareUpdateAllowsToQuit has cleared quitting.
            if (_isAllowedToQuit)
            {
                return true;
            }

            WebViewController.Hide();
            // The checks run in order: pending installs first, then critical pen processes. The
            // quit goes ahead only if both pass.
            return ProductInstallQueueAllowsQuit();
        }

        private bool ProductInstallQueueAllowsQuit()
        {
            if (TiptoiServices.PenController.InstallQueueIsEmpty)
            {
                return FirmwareUpdateAllowsToQuit();
            }

            // A non-empty install queue cancels this quit and asks the user. Confirming shows a
            // busy popup, force-clears the queue and calls Application.Quit again after 1.5
            // seconds, which runs these checks once more. The deny button has no action attached.
            MainUI.Instance.ShowPopup(new TwoButtonPopupData(Localizer.Get("popup_quit_while_installing_head"), Localizer.Get("popup_quit_while_installing_message"),
                new PopupButtonData(Localizer.Get("popup_quit_while_installing_confirm"),
                    () =>
                    {
                        MainUI.Instance.ShowPopup(new BusyPopupData(Localizer.Get("popup_wait_for_shutting_down_head"), Localizer.Get("popup_wait_for_shutting_down_message")));
                        TiptoiServices.PenController.InstallDivision.ForceCancelQueueAndClear();
                        UpdateManager.Instance.WaitSecondsThen(1.5f, RequestApplicationQuit);
                    }),
                new PopupButtonData(Localizer.Get("popup_quit_while_installing_deny"))));
            return false;
        }

        private bool FirmwareUpdateAllowsToQuit()
        {
            if (TiptoiServices.PenController.CriticalProcessIsRunning)
            {
                // Instead of quitting now, this sets the pen controller's QuitOnProcessCompletion
                // flag. It then swaps any progress popup for a busy notice, unless a default popup
                // is already showing.
                TiptoiServices.PenController.QuitOnProcessCompletion = true;
                MainUI.Instance.HidePopup(PopupKind.Progress);
                if (!MainUI.Instance.PopupIsShown(PopupKind.Default))
                {
                    MainUI.Instance.ShowPopup(new PopupData(Localizer.Get("popup_quit_while_pen_busy_head"), Localizer.Get("popup_quit_while_pen_busy_message")));
                }
                return false;
            }

            // Stores the clearance so the next wantsToQuit passes straight away.
            _isAllowedToQuit = true;
            return true;
        }

        private void Terminate()
        {
            Debug.Log("Terminate(), time=" + Time.realtimeSinceStartup);
            _isAllowedToQuit = true;
            Application.Quit();
        }


        //-------------
        // Private API
        //-------------

        public void OnDestroy()
        {
            WebViewController.OnDestroy();
        }
        
        /// <summary>
        /// Instance stays null until this is called, and each call replaces the stored instance.
        /// </summary>
        public void DeclareAsSingleton()
        {
            _instance = this;
        }

        /// <summary>
        /// The division, search engine and UI references are written by AppControllerInitialization
        /// through its forwarding properties.
        /// </summary>
        public AppControllerBootupDivision BootupDivision { get; set; }

        public AppControllerUpdateDivision UpdateDivision { get; set; }

        public AppControllerNavigationDivision NavigationDivision { get; set; }

        public LanguageDivision LanguageDivision { get; set; }

        public SearchEngine SearchEngine { get; set; }

        public UserInterfaceController UserInterfaceController { get; set; }

        /// <summary>
        /// Looked up from LocalizationManager.Instance on every access; it is not cached.
        /// </summary>
        private LocalizationManager Localizer { get { return LocalizationManager.Instance; } }

        public AppState CurrentState { get; set; }

        private static AppController _instance;
        public static AppController Instance { get { return _instance; } }
    }
}
