/*
 * Tracks the connected pen and its state, and passes requests to four child divisions created at
 * runtime and to a PenErrorHandler. Setup must run in order: InstantiateChildren builds the
 * divisions and the error handler, Wake hands them this controller and fetches the PenService
 * singleton, and Init marks the pen disconnected and subscribes to PenConnection events. Outside
 * app bootup, a first valid connection moves the state from Uninitialized to Startup, and startup
 * completion moves it to Idle. A disconnect sets Disconnected and cancels or resets the startup
 * division. Long pen operations set CriticalProcessIsRunning and finish in callbacks that either
 * request an app quit, when QuitOnProcessCompletion was set, or pass the firmware on.
 */
#region

using System;
using System.Collections.Generic;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;
using SolbeVan.Fenvitia.Attributo;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;
using static Garroza.Tiptoi.UILayer.AppController;

#endregion

namespace Garroza.Tiptoi.UILayer
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class PenController : MonoBehaviour, IPenDisplayRegistrable, IPenConfigurationHandler,
                                 IPenInstallRequestHandler
    {
        /// <summary>
        /// Set through QuitOnProcessCompletion. The three critical-process completion callbacks
        /// check it, and when it is true they request an app quit instead of calling the caller's
        /// callback.
        /// </summary>
        private bool _quitAfterCriticalProcess;
        /// <summary>
        /// Created by InstantiateChildren. Unlike the other divisions it has no public property,
        /// and inside this class it is reached only through CheckAndDeleteCorruptFiles.
        /// </summary>
        private PenControllerCorruptionDivision _corruptionDivision;
        /// <summary>
        /// Holds the caller's callback for InitializePen. PenService is given
        /// OnInitializePenComplete instead, so the critical flag and the quit check are handled
        /// before the caller hears back.
        /// </summary>
        private OnComplete<Firmware> _onInitializePenComplete;
        /// <summary>
        /// Same role as _onInitializePenComplete, but for ChangePenLanguage; a new call overwrites
        /// a callback that is still pending.
        /// </summary>
        private OnComplete<Firmware> _onChangeLanguageComplete;

        /// <summary>
        /// These references come from the serialized scene or are replaced by the matching Register
        /// methods. UpdatePenDisplays dereferences all of them except the download region and
        /// footer, so they must be set before Init.
        /// </summary>
        [InjectedComponent(false)] [SerializeField]
        private DownloadScreen _downloadScreen;

        [InjectedComponent(false)] [SerializeField]
        private CatalogScreen _catalogScreen;

        [InjectedComponent(false)] [SerializeField]
        private AudioScreen _audiosScreen;

        [InjectedComponent(false)] [SerializeField]
        private PenScreen _penScreen;

        [InjectedComponent(false)] [SerializeField]
        private ProductDetailOverlay _productDetailOverlay;

        [InjectedComponent(false)] [SerializeField]
        private PenStateRegion _penStateRegion;

        /// <summary>
        /// Set by RegisterDownloadRegion, which also routes its cancel inputs to the install
        /// division.
        /// </summary>
        [InjectedComponent(false)] [SerializeField]
        private DownloadQueueRegion _downloadQueueRegion;

        [InjectedComponent(false)] [SerializeField]
        private NavigationBar _navigationBar;

        /// <summary>
        /// Only exposed through the FrameFooter property; nothing in this class updates it.
        /// </summary>
        [InjectedComponent(false)] [SerializeField]
        private FrameFooter _frameFooter;

        #region Initialization

        /// <summary>
        /// Must run before Wake and RegisterDownloadRegion, because both dereference the divisions
        /// and the error handler created here. Each division gets its own child GameObject with the
        /// given name.
        /// </summary>
        public void InstantiateChildren()
        {
            StartupDivision = CreateDivision<PenControllerStartupDivision>("StartupDivision");
            OwnershipDivision = CreateDivision<PenControllerOwnershipDivision>("OwnershipDivision");
            _corruptionDivision = CreateDivision<PenControllerCorruptionDivision>("CorruptionDivision");
            InstallDivision = CreateDivision<PenControllerInstallDivision>("InstallDivision");

            PenErrorHandler = new PenErrorHandler();
        }

        /// <summary>
        /// Second setup step. CurrentPen starts Empty, so the SetPenDisconnected call in Init sees
        /// no earlier pen and skips the disconnect notifications.
        /// </summary>
        public void Wake(IPenControllerAuthority appController)
        {
            CurrentPen = Optional<Pen>.Empty();
            PenControllerAuthority = appController;
            PenService = UnitySingleton<PenService>.Instance;

            // The error handler and the divisions keep this controller and call back through it
            // later.
            PenErrorHandler.Wake(PenControllerAuthority, this);
            WakeChildren();
        }

        private void WakeChildren()
        {
            StartupDivision.Wake(this);
            OwnershipDivision.Wake(this);
            _corruptionDivision.Wake(this);
            InstallDivision.Wake(this);
        }

        /// <summary>
        /// Third setup step. The displays must already be registered because SetPenDisconnected
        /// ends with UpdatePenDisplays. The handlers are subscribed only after the state is set to
        /// Disconnected.
        /// </summary>
        public void Init()
        {
            SetPenDisconnected();

            PenConnection.OnValidPenConnected += OnPenConnected;
            PenConnection.OnValidPenDisconnected += OnPenDisconnected;
            PenConnection.OnFaultyPenConnected += OnFaultyPenConnected;
            PenConnection.OnFaultyPenDisconnected += OnFaultyPenDisconnected;
        }

        public void StartSearchingForPenRepeatedly()
        {
            PenService.StartConnectionChecks();
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Starts only from Uninitialized, the state that OnPenConnected sets for a new pen; from
        /// any other state it only logs a warning. The state becomes Startup before InitiateStartup
        /// runs, so IsInStartup already holds for callbacks raised during startup, and the
        /// authority is told about the connection afterwards.
        /// </summary>
        public void EnterPenStartup()
        {
            if (CurrentState == PenState.Uninitialized)
            {
                CurrentState = PenState.Startup;

                StartupDivision.InitiateStartup(); // <= Entry of penStartup

                PenControllerAuthority.OnPenConnected();
            }
            else
            {
                Debug.LogWarning("Tried entering startup in penState=" + CurrentState + " and appState=" +
                                 Instance.CurrentState);
            }
        }

        /// <summary>
        /// Moves Startup to Idle. That makes StartupIsComplete true, and therefore
        /// PenScreenIsAccessible true while a pen is present, before the navigation bar re-reads
        /// screen access.
        /// </summary>
        public void OnPenStartupComplete()
        {
            if (IsInStartup)
            {
                CurrentState = PenState.Idle;

                UpdatePenDisplays();
                NavigationBar.UpdatePenScreenAccess();

                // react if the PenStartup is a late startup
                if (Instance.CurrentState == AppState.Bootup)
                {
                    Instance.BootupDivision.OnPenStartupComplete();
                }
            }
            else
            {
                Debug.LogWarning($"Tried calling OnPenStartupComplete() in penState={CurrentState}");
            }
        }

        public void OnPenStartupLanguageCheckComplete()
        {
            StartupDivision.OnPenStartupLanguageCheckComplete();
        }

        /// <summary>
        /// Reached from the error handler once an error popup has been dealt with. It clears the
        /// critical flag in every state but forwards to the startup division only while in Startup.
        /// </summary>
        public void OnErrorHandlingCompleted()
        {
            CriticalProcessIsRunning = false;

            if (IsInStartup)
            {
                StartupDivision.OnErrorHandlingCompleted();
            }
        }

        #endregion

        #region Connectivity

        /// <summary>
        /// When a pen is already present, a new event only replaces CurrentPen and leaves state,
        /// startup and tracking untouched. Example: on the first event CurrentPen is empty, so the
        /// state becomes Uninitialized, the pen is stored and, outside Bootup, Startup is entered.
        /// A second event stores the pen and returns.
        /// </summary>
        private void OnPenConnected(Pen pen)
        {
            bool isNewConnection = !CurrentPen.IsPresent;

            if (isNewConnection)
            {
                CurrentState = PenState.Uninitialized;
            }

            CurrentPen = Optional<Pen>.Of(pen);

            if (!isNewConnection)
            {
                return;
            }

            // During app Bootup the pen stays Uninitialized and this method does not enter
            // startup. Tracking still runs.
            if (Instance.CurrentState != AppState.Bootup)
            {
                EnterPenStartup();
            }

            // Tracking for new pen
            TrackingManager.ConnectedPen(pen.SerialNumber, ConvertToOldGeneration(pen.Generation));
        }

        private void OnPenDisconnected()
        {
            SetPenDisconnected();
        }

        /// <summary>
        /// Init also uses this to set the initial state; with no pen ever present, only the state
        /// and the displays change.
        /// </summary>
        private void SetPenDisconnected()
        {
            bool hasPenReallyBeenConnected = CurrentPen.IsPresent;
            // Captured before the overwrite below, because the authority notification and the
            // choice between cancel and reset need the state the pen had before disconnecting.
            PenState penStateBeforeDisconnect = CurrentState;

            CurrentPen = Optional<Pen>.Empty();

            CurrentState = PenState.Disconnected;

            if (hasPenReallyBeenConnected)
            {
                PenControllerAuthority.OnPenDisconnected(penStateBeforeDisconnect);

                // A disconnect during startup cancels it; from any other state the startup
                // division is only reset.
                if (penStateBeforeDisconnect == PenState.Startup)
                {
                    StartupDivision.CancelStartup();
                }
                else
                {
                    StartupDivision.ResetStartup();
                }
            }

            UpdatePenDisplays();
        }

        /// <summary>
        /// Shows the localized disconnect-pen popup through MainUI.
        /// </summary>
        private static void OnFaultyPenConnected(Exception e)
        {
            var popupData = new PopupData(LocalizationManager.Instance.Get("popup_disconnect_pen_on_error_head"),
                                          LocalizationManager.Instance.Get("popup_disconnect_pen_on_error_message")
                                         );
            MainUI.Instance.ShowPopup(popupData);
        }

        /// <summary>
        /// Hides any Default-kind popup that is currently shown, not only the one that
        /// OnFaultyPenConnected opened.
        /// </summary>
        private static void OnFaultyPenDisconnected()
        {
            if (MainUI.Instance.PopupIsShown(PopupKind.Default))
            {
                MainUI.Instance.HidePopup(PopupKind.Default);
            }
        }

        #endregion

        #region Displays

        /// <summary>
        /// The screens and the detail overlay refresh only while they are shown; the pen state
        /// region and the navigation bar always refresh. Called after state changes and after a
        /// recording delete request.
        /// </summary>
        private void UpdatePenDisplays()
        {
            // Downloadscreen
            if (_downloadScreen.IsShown)
            {
                _downloadScreen.UpdateProductPanel();
            }

            // Catalogscreen
            if (_catalogScreen.IsShown)
            {
                _catalogScreen.UpdateProductPanel();
            }

            // AudioScreen
            if (_audiosScreen.IsShown)
            {
                _audiosScreen.UpdateProductPanel();
            }

            // Penscreen
            if (_penScreen.IsShown)
            {
                _penScreen.UpdatePen();
            }

            // ProductDetail
            if (_productDetailOverlay.IsShown)
            {
                _productDetailOverlay.UpdateDisplay();
            }

            // Footer
            _penStateRegion.UpdatePen();

            // Navigationbar
            _navigationBar.UpdatePen();
        }

        /// <summary>
        /// Forwards the end of the faulty-data-transfer popup so the error handler can run its
        /// stored completion and then clear it.
        /// </summary>
        public void OnPenErrorPopupComplete()
        {
            PenErrorHandler.OnFaultyDataTransferPopuptCompleted();
        }

        #endregion

        #region Input Handling

        /// <summary>
        /// Copy requests from the pen screen take the same install paths as other requests, tagged
        /// with InstallRequester.PenScreen.
        /// </summary>
        public void OnCopyToPenInput(Product product)
        {
            InstallProduct(product, InstallRequester.PenScreen);
        }

        public void OnCopyToPenInput(AudioContentLicense license)
        {
            InstallAudio(license, InstallRequester.PenScreen);
        }

        public void OnCheckAndDeleteCorruptedFilesInput()
        {
            CheckAndDeleteCorruptFiles();
        }

        public void OnDeleteRecordingsInput()
        {
            DeleteAllRecordings();
        }

        #endregion

        #region Input Handling

        public void OnInstallProductInput(Product product, InstallRequester installRequester)
        {
            InstallProduct(product, installRequester);
        }

        public void OnInstallProductsInput(List<Product> products, InstallType installType)
        {
            InstallProducts(products, installType);
        }

        public void OnInstallAudioInput(AudioContentLicense license, InstallRequester installRequester)
        {
            InstallAudio(license, installRequester);
        }

        public void OnUninstallProductInput(Product product)
        {
            UninstallProduct(product);
        }

        public void OnUninstallAudioInput(AudioProduct audioProduct)
        {
            UninstallAudio(audioProduct);
        }

        #endregion

        #region Pen commands

        /// <summary>
        /// Returns false when no pen is present, so callers need not check CurrentPen first.
        /// </summary>
        public bool GetFirmwareNeedsUpdate()
        {
            return CurrentPen.IsPresent && CurrentPen.Get().FirmwareNeedsUpdate;
        }

        /// <summary>
        /// Sets the critical flag before starting. Success goes to OnInitializePenComplete, errors
        /// go to the error handler, and progress goes straight to the caller.
        /// </summary>
        public void InitializePen(OnComplete<Firmware> onComplete, OnProgress onProgress)
        {
            CriticalProcessIsRunning = true;
            _onInitializePenComplete = onComplete;

            PenService.Initialize(OnInitializePenComplete, PenErrorHandler.OnInitializePenError, onProgress);
        }

        /// <summary>
        /// Clears the critical flag first. If a quit was requested in the meantime, the caller's
        /// callback is skipped and an app quit is requested instead.
        /// </summary>
        private void OnInitializePenComplete(Firmware firmware)
        {
            CriticalProcessIsRunning = false;

            if (_quitAfterCriticalProcess)
            {
                Instance.RequestApplicationQuit();
            }
            else
            {
                _onInitializePenComplete(firmware);
            }
        }

        /// <summary>
        /// Same pattern as InitializePen. On the error path the critical flag is cleared through
        /// OnErrorHandlingCompleted once the error popup finishes.
        /// </summary>
        public void ChangePenLanguage(Language language, OnComplete<Firmware> onComplete, OnProgress onProgress)
        {
            CriticalProcessIsRunning = true;
            _onChangeLanguageComplete = onComplete;

            PenService.ChangeLanguage(language, OnChangePenLanguageComplete, PenErrorHandler.OnChangePenLanguageError,
                                      onProgress
                                     );
        }

        private void OnChangePenLanguageComplete(Firmware firmware)
        {
            CriticalProcessIsRunning = false;

            if (_quitAfterCriticalProcess)
            {
                Instance.RequestApplicationQuit();
            }
            else
            {
                _onChangeLanguageComplete(firmware);
            }
        }

        #endregion

        #region Firmware Update

        /// <summary>
        /// There is no caller callback. Progress and success reach only the startup division, and
        /// only while in Startup; outside Startup a success only clears the critical flag.
        /// </summary>
        public void UpdateFirmware()
        {
            CriticalProcessIsRunning = true;

            PenService.UpdateFirmware(OnUpdateFirmwareComplete, PenErrorHandler.OnUpdateFirmwareError,
                                      OnUpdateFirmwareProgress
                                     );
        }

        private void OnUpdateFirmwareProgress(float progress)
        {
            if (IsInStartup)
            {
                StartupDivision.OnUpdateFirmwareProgress(progress);
            }
        }

        private void OnUpdateFirmwareComplete(Firmware firmware)
        {
            CriticalProcessIsRunning = false;

            if (_quitAfterCriticalProcess)
            {
                Instance.RequestApplicationQuit();
            }
            else if (IsInStartup)
            {
                StartupDivision.OnUpdateFirmwareSuccess(firmware);
            }
        }

        #endregion

        #region Ownership

        public void StartOwnershipChecks()
        {
            OwnershipDivision.StartOwnershipChecks();
        }

        #endregion

        #region Downloads and Installs

        /// <summary>
        /// The install type follows pen presence: with a pen the product is installed on it, and
        /// without one it is only downloaded.
        /// </summary>
        private void InstallProduct(Product product, InstallRequester installRequester)
        {
            // ReSharper disable once PossibleNullReferenceException
            InstallDivision.OnInstallRequested(product, CurrentPen.IsPresent
                                                   ? InstallType.InstallOnPen
                                                   : InstallType.DownloadOnly, installRequester
                                              );
        }

        /// <summary>
        /// Unlike InstallProduct, the install type comes from the caller, and the requester is
        /// always InstalledProductsDisplay.
        /// </summary>
        private void InstallProducts(List<Product> products, InstallType installType)
        {
            InstallDivision.OnInstallsRequested(products, installType, InstallRequester.InstalledProductsDisplay);
        }

        private void InstallAudio(AudioContentLicense license, InstallRequester installRequester)
        {
            InstallDivision.OnInstallRequested(license, installRequester);
        }

        private void UninstallProduct(Product product)
        {
            InstallDivision.OnUninstallInput(product);
        }

        public void UninstallAudio(AudioProduct audioProduct)
        {
            InstallDivision.OnUninstallInput(audioProduct);
        }

        #endregion

        #region Micellaneous Commands

        /// <summary>
        /// The success callback does nothing, errors go to the error handler, and null is passed
        /// for progress. The displays refresh right after the request is made.
        /// </summary>
        private void DeleteAllRecordings()
        {
            PenService.DeleteRecordings(_ => { },
                                        PenErrorHandler.OnDeleteRecordingsError,
                                        null
                                       );
            UpdatePenDisplays();
        }

        #endregion

        #region CorruptChecks

        private void CheckAndDeleteCorruptFiles()
        {
            _corruptionDivision.CheckAndDeleteCorruptedFiles();
        }

        #endregion

        #region Public Methods

        #region UI Registration

        public void RegisterDownloadScreen(DownloadScreen downloadScreen)
        {
            _downloadScreen = downloadScreen;
        }

        public void RegisterCatalogScreen(CatalogScreen catalogScreen)
        {
            _catalogScreen = catalogScreen;
        }

        public void RegisterAudioScreen(AudioScreen audiosScreen)
        {
            _audiosScreen = audiosScreen;
        }

        public void RegisterPenScreen(PenScreen penScreen)
        {
            _penScreen = penScreen;
        }

        public void RegisterProductDetailOverlay(ProductDetailOverlay productDetailOverlay)
        {
            _productDetailOverlay = productDetailOverlay;
        }

        public void RegisterPenStateRegion(PenStateRegion penStateRegion)
        {
            _penStateRegion = penStateRegion;
        }

        public void RegisterTutorialOverlay()
        {
            return;
        }

        public void RegisterNavigationBar(NavigationBar navigationBar)
        {
            _navigationBar = navigationBar;
        }

        /// <summary>
        /// InstallDivision must already exist, so InstantiateChildren has to run first. Both cancel
        /// inputs are routed to the install division's OnCancelInput.
        /// </summary>
        public void RegisterDownloadRegion(DownloadQueueRegion downloadRegion)
        {
            _downloadQueueRegion = downloadRegion;

            _downloadQueueRegion.OnCancelProductInput = InstallDivision.OnCancelInput;
            _downloadQueueRegion.OnCancelAudioInput = InstallDivision.OnCancelInput;
        }

        #endregion

        #region Properties

        public Optional<Pen> CurrentPen { get; private set; }

        public PenState CurrentState { get; private set; }

        /// <summary>
        /// These queue queries read the install division's PenInstallQueue, so they also depend on
        /// InstantiateChildren having run.
        /// </summary>
        public bool InstallQueueIsEmpty => InstallDivision.PenInstallQueue.IsEmpty;

        public bool InstallQueueContainsAudio => InstallDivision.PenInstallQueue.ContainsAudio;

        public bool InstallQueueContains(Product product)
        {
            return InstallDivision.PenInstallQueue.Contains(product);
        }

        public bool InstallQueueContains(AudioProduct audioProduct)
        {
            return InstallDivision.PenInstallQueue.Contains(audioProduct);
        }

        public PenControllerStartupDivision StartupDivision { get; private set; }

        public PenControllerOwnershipDivision OwnershipDivision { get; private set; }

        public PenControllerInstallDivision InstallDivision { get; private set; }

        public PenErrorHandler PenErrorHandler { get; private set; }

        public DownloadScreen DownloadScreen => _downloadScreen;

        public CatalogScreen CatalogScreen => _catalogScreen;

        public AudioScreen AudioScreen => _audiosScreen;

        public PenScreen PenScreen => _penScreen;

        public ProductDetailOverlay ProductDetailOverlay => _productDetailOverlay;

        public NavigationBar NavigationBar => _navigationBar;

        public FrameFooter FrameFooter => _frameFooter;

        public PenStateRegion PenStateRegion => _penStateRegion;

        public DownloadQueueRegion DownloadQueueRegion => _downloadQueueRegion;

        public IPenService PenService { get; private set; }

        public IPenControllerAuthority PenControllerAuthority { get; private set; }

        public bool IsInStartup => CurrentState == PenState.Startup;

        /// <summary>
        /// True only for states other than Uninitialized, Disconnected and Startup, such as Idle
        /// after OnPenStartupComplete.
        /// </summary>
        private bool StartupIsComplete =>
            CurrentState != PenState.Uninitialized && CurrentState != PenState.Disconnected &&
            CurrentState != PenState.Startup;

        /// <summary>
        /// Set by InitializePen, ChangePenLanguage and UpdateFirmware, and cleared by their
        /// completion callbacks or by OnErrorHandlingCompleted.
        /// </summary>
        public bool CriticalProcessIsRunning { get; private set; }

        /// <summary>
        /// Write-only; only the three completion callbacks read the value, through
        /// _quitAfterCriticalProcess.
        /// </summary>
        public bool QuitOnProcessCompletion
        {
            set => _quitAfterCriticalProcess = value;
        }

        /// <summary>
        /// Needs both a pen and a finished startup, so a connected pen still in Startup gives
        /// false.
        /// </summary>
        public bool PenScreenIsAccessible => CurrentPen.IsPresent && StartupIsComplete;

        public bool PenSupportsAudioBooks => CurrentPen.IsPresent && CurrentPen.Get().SupportsAudio;
        /// <summary>
        /// Only pens whose generation maps to GEN3, that is REV7 to REV10 and REV12, report
        /// recording support.
        /// </summary>
        public bool PenSupportsRecordings => CurrentPen.IsPresent && ConvertToOldGeneration(CurrentPen.Get()
                                                                                                      .Generation) ==
                                             OldPenGeneration.GEN3;
        public bool UserWantsToEjectPen { get; set; }

        #endregion

        #region Converter

        public static PenMemoryInfo GetPenMemoryInfo(Pen pen)
        {
            return new PenMemoryInfo(pen);
        }

        /// <summary>
        /// The groups do not follow REV order: REV11 maps to GEN2, next to REV4 to REV6. Any value
        /// that is not listed falls back to GEN1.
        /// </summary>
        public static OldPenGeneration ConvertToOldGeneration(Generation generation)
        {
            switch (generation)
            {
                case Generation.REV1:
                    return OldPenGeneration.GEN1;
                case Generation.REV2:
                    return OldPenGeneration.GEN1;
                case Generation.REV3:
                    return OldPenGeneration.GEN1;
                case Generation.REV4:
                    return OldPenGeneration.GEN2;
                case Generation.REV11:
                    return OldPenGeneration.GEN2;
                case Generation.REV5:
                    return OldPenGeneration.GEN2;
                case Generation.REV6:
                    return OldPenGeneration.GEN2;
                case Generation.REV7:
                    return OldPenGeneration.GEN3;
                case Generation.REV8:
                    return OldPenGeneration.GEN3;
                case Generation.REV9:
                    return OldPenGeneration.GEN3;
                case Generation.REV10:
                    return OldPenGeneration.GEN3;
                case Generation.REV12:
                    return OldPenGeneration.GEN3;
                default:
                    return OldPenGeneration.GEN1;
            }
        }

        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Creates a named child GameObject under this controller at local position zero and
        /// returns the component added to it, so each division sits in the controller's hierarchy
        /// and is destroyed with it.
        /// </summary>
        private T CreateDivision<T>(string gameObjectName) where T : MonoBehaviour
        {
            // Create the Gameobject and add as child
            GameObject child = new GameObject(gameObjectName);
            child.transform.SetParent(gameObject.transform);
            child.transform.localPosition = Vector3.zero;

            // Add the component to the gameobject
            child.AddComponent<T>();
            return child.GetComponent<T>();
        }

        #endregion
    }
}
