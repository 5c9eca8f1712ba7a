/*
 * Guides the user through a chain of welcome steps after startup and filters screen and overlay
 * requests while the chain runs. The state moves through Account, WifiPenPrompt, TutorialPrompt,
 * PenReminder, SelectSearchBar and Completed. Each handler either shows an overlay or popup and
 * stops to wait, or advances the state and calls HandleState again. Hiding a welcome overlay, or
 * asking for some other overlay during the chain, advances it through
 * SetNextStateFromOverlayTrigger, and the pen reminder's button advances it directly. Once the
 * state is Completed, requests go straight to the view controller, except that the Audio and Pen
 * screens first check login and pen access.
 */
using System;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class AppControllerNavigationDivision : MonoBehaviour
    {
        /// <summary>
        /// Must run before the Pen screen is requested, because OnTryingToEnterPenScreen uses the
        /// checker created here.
        /// </summary>
        public void Wake()
        {
            PenProductsUpdateChecker = new PenProductsUpdateChecker();
        }

        /// <summary>
        /// Always restarts the chain at the Account step.
        /// </summary>
        public void OnBootupCompleted()
        {
            _currentWelcomeState = WelcomeState.Account;
            
            HandleState();
        }
        
        private void HandleState()
        {
            // Completed and Tutorial have no case, so in those states this does nothing: the chain
            // has either ended or is waiting for an outside trigger.
            switch (_currentWelcomeState)
            {
                case WelcomeState.Account:
                    HandleAccountState();
                    break;
                
                case WelcomeState.WifiPenPrompt:
                    HandleWifiPenPromptState();
                    break;
                
                case WelcomeState.TutorialPrompt:
                    HandleTutorialPromptState();
                    break;
                
                case WelcomeState.PenReminder:
                    HandlePenReminderState();
                    break;
                
                case WelcomeState.SelectSearchBar:
                    HandleSelectSearchBarState();
                    break;
            }
        }

        private void HandleAccountState()
        {
            // If the overlay is shown, the chain stops here until the overlay is hidden and
            // OnOverlayHidden moves it on to WifiPenPrompt.
            if (ShowAccountOverlayAfterBootup && PersistenceManager.Instance.UserIsInterestedInAccount)
            {
                MainUiViewController.ShowOverlay(ContentOverlayKind.Account, null, null);
            }
            else
            {
                _currentWelcomeState = WelcomeState.WifiPenPrompt;
                HandleState();
            }
        }
        
        private void HandleWifiPenPromptState()
        {
            bool ShouldShowWifiPenPromptOverlay()
            {
                bool hasConnectedPen = TiptoiServices.CurrentPen.IsPresent && TiptoiServices.CurrentPen.Get().SupportsWifi;
                bool wifiPenPromptOverlayIsActivated = PersistenceManager.Instance.ShowWifiPenPromptOverlay;
                return hasConnectedPen && wifiPenPromptOverlayIsActivated;
            }
            
            if (ShouldShowWifiPenPromptOverlay())
            {
                WifiPenPromptOverlayData data = new WifiPenPromptOverlayData();
                
                // If the tutorial prompt is still pending, its flag is used up here and the Wi-Fi
                // prompt takes the Tutorial style instead. The later TutorialPrompt step then
                // finds the flag false and skips its own overlay.
                if (PersistenceManager.Instance.ShowTutorialPromptOverlay)
                {
                    PersistenceManager.Instance.ShowTutorialPromptOverlay = false;
                    data = new WifiPenPromptOverlayData(WifiPenPromptOverlayStyle.Tutorial);
                }
                
                // The flag is turned off before the prompt shows, so it appears at most once while
                // the persisted flag stays false.
                PersistenceManager.Instance.ShowWifiPenPromptOverlay = false;
                MainUiViewController.ShowOverlay(ContentOverlayKind.WifiPenPrompt, data, null);
            }
            else
            {
                _currentWelcomeState = WelcomeState.TutorialPrompt;
                HandleState();
            }
        }
        
        private void HandleTutorialPromptState()
        {
            if (PersistenceManager.Instance.ShowTutorialPromptOverlay)
            {
                PersistenceManager.Instance.ShowTutorialPromptOverlay = false;
                MainUiViewController.ShowOverlay(ContentOverlayKind.TutorialPrompt, new TutorialPromptOverlayData(), null);
            }
            else
            {
                _currentWelcomeState = WelcomeState.PenReminder;
                HandleState();
            }
        }
        
        private void HandlePenReminderState()
        {
            void SetStateToSearchBarAndHandle()
            {
                _currentWelcomeState = WelcomeState.SelectSearchBar;
                HandleState();
            }

            // Skipped when a pen is present or the reminder was already shown this session,
            // including by OnTryingToEnterPenScreen. Otherwise the chain waits on the popup, and
            // only its button moves on to SelectSearchBar.
            if (TiptoiServices.CurrentPen.IsPresent || PenReminderWasShown)
            {
                SetStateToSearchBarAndHandle();
            }
            else
            {
                LocalizationManager localizer = LocalizationManager.Instance;
                MainUI.Instance.ShowPopup(new ConnectPenPopupData(
                    localizer.Get("popup_connect_pen_reminder_head"),
                    localizer.Get("popup_connect_pen_reminder_message"),
                    new PopupButtonData(
                        localizer.Get("popup_connect_pen_reminder_button"),
                        SetStateToSearchBarAndHandle
                    )
                ));
                PenReminderWasShown = true;
            }
        }
        
        private void HandleSelectSearchBarState()
        {
            bool downloadScreenIsShown = MainUI.Instance.IsContentScreenActive(ContentScreenKind.Download);
            bool overlayIsNotShown = !MainUI.Instance.OverlayIsShown;
            
            // The search bar is focused only on the Download screen with no overlay on top; either
            // way the chain then ends.
            if (downloadScreenIsShown && overlayIsNotShown)
            {
                MainUI.Instance.SelectDownloadSearchbar();
            }
            
            _currentWelcomeState = WelcomeState.Completed;
            HandleState();
        }
        
        public bool ShowAccountOverlayAfterBootup { get; set; }
        
        /// <summary>
        /// During the welcome chain a requested overlay may not appear;
        /// HandleWelcomeOnOverlayShowRequest decides.
        /// </summary>
        public void OnShowOverlayRequest(ContentOverlayKind overlayKind, ContentOverlayData data, Action onShowingCompleted)
        {
            if (WelcomeStepsAreComplete)
            {
                MainUiViewController.ShowOverlay(overlayKind, data, onShowingCompleted);
            }
            else
            {
                HandleWelcomeOnOverlayShowRequest(overlayKind, data, onShowingCompleted);
            }
        }
        
        public void OnOverlayHidden(ContentOverlayKind hiddenOverlayKind)
        {
            // Only these four kinds advance the chain; hiding any other overlay leaves the state
            // unchanged.
            switch (hiddenOverlayKind)
            {
                case ContentOverlayKind.Account:
                case ContentOverlayKind.Tutorial:
                case ContentOverlayKind.TutorialPrompt:
                case ContentOverlayKind.WifiPenPrompt:
                    HandleNextStateFromOverlayTrigger();
                    break;
            }
        }
        
        private void HandleWelcomeOnOverlayShowRequest(ContentOverlayKind overlayKind, ContentOverlayData data, Action onShowingCompleted)
        {
            // Opening the tutorial puts the chain into the Tutorial state and always shows the
            // overlay; SetNextStateFromOverlayTrigger then holds the chain there until the
            // tutorial overlay is gone.
            if (overlayKind == ContentOverlayKind.Tutorial)
            {
                _currentWelcomeState = WelcomeState.Tutorial;
            }
            else
            {
                // Any other overlay acts as a trigger that advances the chain, and the requested
                // overlay is dropped if a welcome step is still pending afterwards. For example, a
                // request in the Account state moves the chain to WifiPenPrompt, and if that
                // prompt is then shown, the requested overlay is not.
                HandleNextStateFromOverlayTrigger();
                // HandleState could alter _currentWelcomeState, so checking it again
                if (WelcomeStepsAreRemaining)
                {
                    return;
                }
            }

            MainUiViewController.ShowOverlay(overlayKind, data, onShowingCompleted);
        }
        
        private void HandleNextStateFromOverlayTrigger()
        {
            SetNextStateFromOverlayTrigger();
            HandleState();
        }
        
        /// <summary>
        /// Advances one step only from Account, WifiPenPrompt, TutorialPrompt and Tutorial. In
        /// PenReminder, SelectSearchBar and Completed the state stays the same, and HandleState
        /// reruns the current step. Leaving TutorialPrompt or Tutorial waits while the tutorial
        /// overlay is still shown, as when the prompt has just opened the tutorial.
        /// </summary>
        private void SetNextStateFromOverlayTrigger()
        {
            switch (_currentWelcomeState)
            {
                case WelcomeState.Account:
                    _currentWelcomeState = WelcomeState.WifiPenPrompt;
                    break;
                
                case WelcomeState.WifiPenPrompt:
                    _currentWelcomeState = WelcomeState.TutorialPrompt;
                    break;
                
                case WelcomeState.TutorialPrompt:
                case WelcomeState.Tutorial:
                    if (!MainUI.Instance.IsContentOverlayShown(ContentOverlayKind.Tutorial))
                    {
                        _currentWelcomeState = WelcomeState.PenReminder;
                    }
                    break;
            }
        }
        
        private bool WelcomeStepsAreRemaining => !WelcomeStepsAreComplete;
        
        private bool WelcomeStepsAreComplete => _currentWelcomeState == WelcomeState.Completed;
        
        /// <summary>
        /// Before Completed, only a Help request during the WifiPenPrompt step is handled
        /// differently; every other screen takes the default path below.
        /// </summary>
        public void RequestShowScreen(ContentScreenKind screenKind, Optional<ContentScreenData> data)
        {
            if (WelcomeStepsAreRemaining)
            {
                HandleShowScreenInWelcomeState(screenKind, HandleShowScreenDefault);
            }
            else
            {
                HandleShowScreenDefault();
            }
            
            // C# allows a local function to be called before its declaration. Audio and Pen go
            // through access checks before they are shown.
            void HandleShowScreenDefault()
            {
                if (screenKind == ContentScreenKind.Audio)
                {
                    OnTryingToEnterAudioScreen(data);
                }
                else if (screenKind == ContentScreenKind.Pen)
                {
                    OnTryingToEnterPenScreen(data);
                }
                else
                {
                    MainUiViewController.SetActiveScreen(screenKind, data);
                }
            }
        }
        
        private void HandleShowScreenInWelcomeState(ContentScreenKind screenKind, Action handleShowScreenDefault)
        {
            // Asking for Help at the Wi-Fi prompt ends the welcome chain outright, skipping the
            // remaining steps, and the screen is requested through MainUI rather than set
            // directly.
            if (screenKind == ContentScreenKind.Help && _currentWelcomeState == WelcomeState.WifiPenPrompt)
            {
                _currentWelcomeState = WelcomeState.Completed;
                MainUI.Instance.RequestShowScreen(ContentScreenKind.Help, Optional<ContentScreenData>.Empty());
            }
            else handleShowScreenDefault?.Invoke();
        }
        
        private void OnTryingToEnterAudioScreen(Optional<ContentScreenData> data)
        {
            // The screen is set only in the asynchronous result. On success it opens; when the
            // user is known not to be logged in, a popup offers the Account overlay; any other
            // failure shows nothing here.
            TiptoiServices.UserController.AccountLicensesValidator.Validate(summary =>
            {
                if (summary.IsSuccessful)
                {
                    MainUiViewController.SetActiveScreen(ContentScreenKind.Audio, data);
                }
                else if (summary.LoggedInResult.IsPresent && !summary.LoggedInResult.Get())
                {
                    void OpenAccountOverlay() => MainUI.Instance.RequestShowOverlay(ContentOverlayKind.Account, new ContentOverlayData(), null);
                
                    MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                        Localizer.Get("popup_error_needs_login_head"),
                        Localizer.Get("popup_error_needs_login_message"),
                        new PopupButtonData(Localizer.Get("popup_error_needs_login_confirm"), OpenAccountOverlay),
                        new PopupButtonData(Localizer.Get("popup_error_needs_login_decline"), null)
                    ));
                }
            });
        }
        
        private void OnTryingToEnterPenScreen(Optional<ContentScreenData> data)
        {
            if (TiptoiServices.PenController.PenScreenIsAccessible)
            {
                // The Pen screen opens only after the product update checks call back.
                PenProductsUpdateChecker.StartPenProductsUpdateChecks(() =>
                {
                    MainUiViewController.SetActiveScreen(ContentScreenKind.Pen, data);
                });
            }
            else
            {
                MainUI.Instance.ShowPopup(new ConnectPenPopupData(
                    Localizer.Get("popup_connect_pen_reminder_head"),
                    Localizer.Get("popup_connect_pen_reminder_message"),
                    new PopupButtonData(
                        Localizer.Get("popup_connect_pen_reminder_button"),
                        null
                    )
                ));
                // Marks the reminder as shown, so the welcome chain's PenReminder step later skips
                // its own popup.
                PenReminderWasShown = true;
            }
        }
        
        private PenProductsUpdateChecker PenProductsUpdateChecker { get; set; }
        
        /// <summary>
        /// Has only a public setter and must be assigned before this class shows any overlay or
        /// screen.
        /// </summary>
        public MainUIViewController MainUiViewController { private get; set; }
        
        private LocalizationManager Localizer => LocalizationManager.Instance;
        
        [Inline(false)]
        [SerializeField]
        private WelcomeState _currentWelcomeState;
        public WelcomeState CurrentWelcomeState => _currentWelcomeState;
        
        private bool PenReminderWasShown { get; set; }

        public enum WelcomeState : int
        {
            Account,
            WifiPenPrompt,
            TutorialPrompt,
            Tutorial,
            PenReminder,
            SelectSearchBar,
            Completed
        }
    }
}
