/*
 * Turns install, cancel and uninstall requests from the UI into work on two queues and keeps the
 * screens in step with them. Product install requests wait in a local list and are handled one at
 * a time. A Create product on a pen without recording support first asks the user. Each request
 * must then pass connection, pen-state and duplicate checks before it joins PenInstallQueue and
 * appears in the download queue region, sometimes after a fly-in animation. Audio licenses skip
 * the local list, while audio uninstalls run through PenAudioUninstallQueue under a busy popup.
 * Wake must run first, since it creates both queues and the request list.
 */
using UnityEngine;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.UILayer.ExtensionMethods;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;

namespace Garroza.Tiptoi.UILayer
{
    public class PenControllerInstallDivision : MonoBehaviour
    {
        private PenController _penController;
        /// <summary>
        /// Product install requests not yet checked; index 0 is the next one handled.
        /// </summary>
        private List<InstallRequest> _installRequests;

        public void Wake(PenController penController)
        {
            _penController = penController;
            // Both queues share the controller's pen service, and their callbacks route back into
            // this class.
            PenInstallQueue = new PenInstallQueue();
            PenInstallQueue.Wake(PenService, OnInstallQueueProgress, OnInstallQueueComplete);
            PenAudioUninstallQueue = new PenAudioUninstallQueue();
            PenAudioUninstallQueue.Wake(PenService, OnUninstallComplete, OnAudioUninstallQueueComplete);
            _installRequests = new List<InstallRequest>();
        }

        public void OnInstallRequested(Product product, InstallType installType, InstallRequester installRequester)
        {
            _installRequests.Add(new InstallRequest(product, installType, installRequester));
            HandleNextInstallRequest();
        }

        /// <summary>
        /// All products are added first and handling starts once, so popups and checks run in list
        /// order.
        /// </summary>
        public void OnInstallsRequested(List<Product> products, InstallType installType, InstallRequester installRequester)
        {
            foreach (var product in products)
            {
                _installRequests.Add(new InstallRequest(product, installType, installRequester));
            }

            HandleNextInstallRequest();
        }

        /// <summary>
        /// Snapshot of one request, kept until HandleNextInstallRequest takes it.
        /// </summary>
        struct InstallRequest
        {
            public InstallRequest(Product product, InstallType type, InstallRequester requester)
            {
                Product = product;
                Type = type;
                Requester = requester;
            }

            public Product Product { get; }
            public InstallType Type { get; }
            public InstallRequester Requester { get; }
        }

        private void HandleNextInstallRequest()
        {
            if (_installRequests.Count == 0)
                return;

            // The request leaves the list before any popup opens, so a later call cannot handle it
            // a second time.
            var currentRequest = _installRequests[0];
            _installRequests.RemoveAt(0);

            // Create products on a pen without recording support need the user's consent;
            // declining moves on to the next request without queueing this one.
            if (currentRequest.Product.ProductIsOfCategory(ProductCategoryKind.Create)
                && !TiptoiServices.PenController.PenSupportsRecordings)
            {
                List<Picture> allImages = new List<Picture>();

                // display the product thumbnail in the popup
                allImages.Add(currentRequest.Product.GetPicturesWithTag(Tag.THUMB).FirstOrDefault());

                MainUI.Instance.ShowPopup(new PictureListPopupData(
                    Localizer.Get("popup_install_create_head"),
                    Localizer.Get("popup_install_create_message"),
                    new PopupButtonData(Localizer.Get("popup_install_create_confirm"), () =>
                    {
                        // Confirming runs the same checks as the path without a popup.
                        ValidateInstallRequestAndAddToQueue(currentRequest);
                    }),
                    new PopupButtonData(Localizer.Get("popup_install_create_decline"), CheckNextInstallRequest),
                    allImages));
            }
            else
            {
                ValidateInstallRequestAndAddToQueue(currentRequest);
            }
        }

        /// <summary>
        /// Runs the three checks in order and stops at the first failure. A failed check returns
        /// without calling CheckNextInstallRequest, so later requests stay in the list until
        /// another request arrives.
        /// </summary>
        private void ValidateInstallRequestAndAddToQueue(InstallRequest request)
        {
            InstallPenConnectionIsValid(request.Type, out var isAllowed);

            if (!isAllowed)
                return;

            InstallPenStateIsValid(request.Type, out isAllowed);

            if (!isAllowed)
                return;

            InstallDuplicateIsValid(request.Type, request.Product, out isAllowed);

            if (!isAllowed)
                return;

            AddToInstallQueue(request.Product, request.Type, request.Requester);
            CheckNextInstallRequest();
        }

        /// <summary>
        /// Continues only if a request is waiting; it runs after a successful queue add and as the
        /// popup's decline action.
        /// </summary>
        private void CheckNextInstallRequest()
        {
            if (_installRequests.Count > 0)
            {
                HandleNextInstallRequest();
            }
        }

        /// <summary>
        /// Audio licenses are checked and queued at once, always as InstallOnPen, and never enter
        /// the request list.
        /// </summary>
        public void OnInstallRequested(AudioContentLicense license, InstallRequester installRequester)
        {
            InstallPenConnectionIsValid(InstallType.InstallOnPen, out var isAllowed);

            if (!isAllowed)
                return;

            InstallPenStateIsValid(InstallType.InstallOnPen, out isAllowed);

            if (!isAllowed)
                return;

            // Only reached once a pen is present, which the audio duplicate check needs, since it
            // reads the current pen without testing for it.
            InstallDuplicateIsValid(license.Content, out isAllowed);

            if (!isAllowed)
                return;

            AddToInstallQueue(license, installRequester);
        }

        /// <summary>
        /// Pen installs and updates need a connected pen; a download never does. Any other type
        /// stays disallowed.
        /// </summary>
        private static void InstallPenConnectionIsValid(InstallType installType, out bool isAllowed)
        {
            isAllowed = false;
            switch (installType)
            {
                case InstallType.InstallOnPen:
                case InstallType.UpdateOnPen:
                    isAllowed = TiptoiServices.CurrentPen.IsPresent;
                    break;
                case InstallType.DownloadOnly:
                    isAllowed = true;
                    break;
            }
        }

        /// <summary>
        /// Downloads are allowed only while the pen is disconnected. Installs and updates are
        /// allowed in Idle or Installing, or in Startup only while the startup phase is
        /// InstallLocalProducts; Startup in any other phase is refused.
        /// </summary>
        private void InstallPenStateIsValid(InstallType installType, out bool isAllowed)
        {
            isAllowed = false;
            if (installType == InstallType.DownloadOnly)
            {
                isAllowed = PenControllerState == PenState.Disconnected;
                return;
            }

            if (installType == InstallType.InstallOnPen || installType == InstallType.UpdateOnPen)
            {
                var startupPhase = TiptoiServices.PenController.StartupDivision.CurrentPhaseKind;
                
                var shouldInstallWhenPenIsStarting = PenControllerState == PenState.Startup 
                                                     && startupPhase.IsPresent
                                                     && startupPhase.Get() == PenStartupPhaseKind.InstallLocalProducts;
                
                var penStateAllows = (PenControllerState == PenState.Idle || PenControllerState == PenState.Installing) || shouldInstallWhenPenIsStarting;
                
                isAllowed = penStateAllows;
            }
        }

        /// <summary>
        /// Refused when a product sharing its game files is already queued. After that, installs
        /// need the product absent from the pen, downloads need it not local, and updates need it
        /// on the pen. Example: for a product on the pen and not queued, an update gives true
        /// &amp;&amp; true and is allowed, while an install gives true &amp;&amp; false and is
        /// refused.
        /// </summary>
        private void InstallDuplicateIsValid(InstallType installType, Product product, out bool isAllowed)
        {
            var penProductInstalled = (TiptoiServices.CurrentPen.IsPresent 
                                       && TiptoiServices.CurrentPen.Get().InstalledProducts.Contains(product));
            var queuedProductInstalled = PenInstallQueue.Contains(product);
            
            isAllowed = !queuedProductInstalled;
            
            if (installType == InstallType.InstallOnPen)
                isAllowed &= !penProductInstalled;
            else if (installType == InstallType.DownloadOnly)
                isAllowed &= !product.IsLocal;
            else if (installType == InstallType.UpdateOnPen)
                isAllowed &= penProductInstalled;
        }

        /// <summary>
        /// Refused when the audio is already on the pen or already queued for install.
        /// </summary>
        private void InstallDuplicateIsValid(AudioProduct audioProduct, out bool isAllowed)
        {
            var penAudioInstalled = 
                (TiptoiServices.CurrentPen.Get().InstalledAudioProducts.Contains(audioProduct));
            var queuedAudioInstalled = PenInstallQueue.Contains(audioProduct);

            isAllowed = !(penAudioInstalled || queuedAudioInstalled);
        }

        /// <summary>
        /// A running item is only asked to cancel, and its removal and display cleanup wait for
        /// CurrentItemCanceledSuccessfully. A waiting item is removed and cleaned up at once.
        /// </summary>
        public void OnCancelInput(Product product)
        {
            if (PenInstallQueue.IsCurrentItem(product))
            {
                PenInstallQueue.CancelCurrentItem();
            }
            else
            {
                PenInstallQueue.RemoveNonCurrent(product);
                DownloadQueueRegion.OnDownloadCanceled(product.Id);
                ProductAnimator.CancelProductAnimation(product);
                UpdateDisplays();
            }
        }

        public void OnCancelInput(AudioProduct audioProduct)
        {
            if (PenInstallQueue.IsCurrentItem(audioProduct))
            {
                PenInstallQueue.CancelCurrentItem();
            }
            else
            {
                PenInstallQueue.RemoveNonCurrent(audioProduct);
                DownloadQueueRegion.OnDownloadCanceled(audioProduct.Id);
                ProductAnimator.CancelProductAnimation(audioProduct);
                UpdateDisplays();
            }
        }

        /// <summary>
        /// Stops all animations, cancels the running job, and empties both the install queue and
        /// its display in one step.
        /// </summary>
        public void ForceCancelQueueAndClear()
        {
            ProductAnimator.CancelAllAnimations(true);
            PenInstallQueue.CancelAndRemoveAll();
            DownloadQueueRegion.OnCancelAll();
            UpdateDisplays();
        }

        /// <summary>
        /// Reads the head's product or audio before OnCancelCurrentlyInstallingProductResolved
        /// removes it, since the cleanup needs its id afterwards. Does nothing on an empty queue.
        /// </summary>
        public void CurrentItemCanceledSuccessfully()
        {
            if (PenInstallQueue.Count == 0) return;

            var product = PenInstallQueue.CurrentItem.IsAudioBook ? null : PenInstallQueue.CurrentItem.Product.Get();
            var audioProduct = PenInstallQueue.CurrentItem.IsAudioBook ? PenInstallQueue.CurrentItem.Audio.Get() : null;
            PenInstallQueue.OnCancelCurrentlyInstallingProductResolved();
            if (product != null)
            {
                DownloadQueueRegion.OnDownloadCanceled(product.Id);
                ProductAnimator.CancelProductAnimation(product);
            } else if (audioProduct != null)
            {
                DownloadQueueRegion.OnDownloadCanceled(audioProduct.Id);
                ProductAnimator.CancelProductAnimation(audioProduct);
            }
            UpdateDisplays();
        }
        
        /// <summary>
        /// Product uninstalls go straight to the pen service, not through a queue; with no pen
        /// present nothing happens.
        /// </summary>
        public void OnUninstallInput(Product product)
        {
            if (TiptoiServices.CurrentPen.IsPresent)
            {
                PenService.Uninstall(product, OnUninstallComplete, ex =>
                {
                    TiptoiServices.PenController.PenErrorHandler.OnUninstallProductError(ex);
                });
            }
        }

        /// <summary>
        /// Audio uninstalls are queued, and an audio already waiting in the uninstall queue is
        /// ignored.
        /// </summary>
        public void OnUninstallInput(AudioProduct audioProduct)
        {
            if (TiptoiServices.CurrentPen.IsPresent && !PenAudioUninstallQueue.Contains(audioProduct))
            {
                AddToUninstallQueue(audioProduct);
            }
        }

        /// <summary>
        /// Refreshes the visible screens after products leave the pen; the pen screen gets the
        /// removed list.
        /// </summary>
        private void OnUninstallComplete(List<Product> products)
        {
            if (DownloadScreen.IsShown)
            {
                DownloadScreen.UpdateProductPanel();
            }

            if (CatalogScreen.IsShown)
            {
                CatalogScreen.UpdateProductPanel();
            }

            if (AudioScreen.IsShown)
            {
                AudioScreen.UpdateProductPanel();
            }

            if (PenScreen.IsShown)
            {
                PenScreen.OnProductsDeleted(products);
            }

            if (ProductDetailOverlay.IsShown)
            {
                ProductDetailOverlay.UpdateDisplay();
            }

            PenStateRegion.UpdatePen();
        }

        /// <summary>
        /// Audio counterpart, called by the uninstall queue after each audio; the pen screen is
        /// told which audio was removed.
        /// </summary>
        private void OnUninstallComplete(AudioProduct audioProduct)
        {
            if (DownloadScreen.IsShown)
            {
                DownloadScreen.UpdateProductPanel();
            }

            if (CatalogScreen.IsShown)
            {
                CatalogScreen.UpdateProductPanel();
            }

            if (AudioScreen.IsShown)
            {
                AudioScreen.UpdateProductPanel();
            }

            if (PenScreen.IsShown)
            {
                PenScreen.OnAudioDeleted(audioProduct);
            }

            if (ProductDetailOverlay.IsShown)
            {
                ProductDetailOverlay.UpdateDisplay();
            }

            PenStateRegion.UpdatePen();
        }

        private void AddToInstallQueue(Product product, InstallType installType, InstallRequester installRequester)
        {
            PenInstallQueue.Add(product, installType);
            DisplayAddToQueue(product, installRequester, installType);
        }

        private void AddToInstallQueue(AudioContentLicense license, InstallRequester installRequester)
        {
            PenInstallQueue.Add(license.Content);
            DisplayAddToQueue(license, installRequester);
        }

        private void OnInstallQueueProgress(float progress)
        {
            DisplayOnProgress(progress);
        }

        private void OnInstallQueueComplete(InstallQueueItem installItem)
        {
            if (installItem.Product.IsPresent)
            {
                var product = installItem.Product.Get();
                DisplayOnInstallComplete(product.Id, product.Name, installItem.InstallType);
            } else if (installItem.Audio.IsPresent)
            {
                var audioProduct = installItem.Audio.Get();
                DisplayOnInstallComplete(audioProduct.Id, audioProduct.Name, installItem.InstallType);
                // Audio installs also reload the user's licenses.
                UserController.LoadLicenses(false);
            }
        }

        /// <summary>
        /// The busy popup is shown on every add. It is hidden when the queue reports completion or
        /// becomes empty through cancels.
        /// </summary>
        private void AddToUninstallQueue(AudioProduct audioProduct)
        {
            PenAudioUninstallQueue.Add(audioProduct);
            ShowUninstallAudioBusyPopup();
        }

        private void OnAudioUninstallQueueComplete()
        {
            // Waits for the length of the delete animation before hiding the popup and reloading
            // licenses.
            UpdateManager.Instance.WaitSecondsThen(InstalledProductsDisplay.DeleteAnimationSeconds, () =>
            {
                HideUninstallAudioBusyPopup();
                UserController.LoadLicenses(true);
            });
        }

        public void CancelAllAudioUninstalls()
        {
            // Passes true for pauseQueue, so a cancel does not start the next uninstall.
            PenAudioUninstallQueue.Audios.ForEach((x) => CancelAudioUninstall(x, true));
        }
        
        private void CancelAudioUninstall(AudioProduct audioProduct, bool pauseQueue)
        {
            PenAudioUninstallQueue.Cancel(audioProduct, pauseQueue);
            // The busy popup goes away once the uninstall queue is empty.
            if (PenAudioUninstallQueue.Count == 0)
            {
                HideUninstallAudioBusyPopup();
            }

        }

        /// <summary>
        /// Requests from the installed-products display skip the fly-in animation. Otherwise the
        /// entry joins the download region only when the animation ends. The displays update at
        /// once in both cases.
        /// </summary>
        private void DisplayAddToQueue(Product product, InstallRequester installRequester, InstallType installType)
        {
            var itemData = new DownloadQueueItemData(product, installType);
            if (installRequester != InstallRequester.InstalledProductsDisplay)
            {
                ProductAnimator.Animate(product, itemData.Picture, installRequester, () =>
                {
                    DownloadQueueRegion.EnqueueDownloadData(itemData);
                });
            }
            else
            {
                DownloadQueueRegion.EnqueueDownloadData(itemData);
            }
            UpdateDisplays();
        }

        private void DisplayAddToQueue(AudioContentLicense license, InstallRequester installRequester)
        {
            var itemData = new DownloadQueueItemData(license.Content, InstallType.InstallOnPen);
            if (installRequester != InstallRequester.InstalledProductsDisplay)
            {
                ProductAnimator.Animate(license, itemData.Picture, installRequester, () =>
                {
                    DownloadQueueRegion.EnqueueDownloadData(itemData);
                });
            }
            else
            {
                DownloadQueueRegion.EnqueueDownloadData(itemData);
            }
            UpdateDisplays();
        }

        private void DisplayOnProgress(float progress)
        {
            DownloadQueueRegion.SetProgressOfCurrentDownload(progress);
        }

        /// <summary>
        /// Fills the bar, dequeues the entry once the region reports the completion finished, and
        /// records the install for tracking.
        /// </summary>
        private void DisplayOnInstallComplete(string productId, string productName, InstallType installType)
        {
            DownloadQueueRegion.SetProgressOfCurrentDownload(1f);
            DownloadQueueRegion.OnCurrentDownloadCompleted(animatePen =>
            {
                DownloadQueueRegion.DequeueDataWithId(productId);
                if (animatePen) PenStateRegion.PlayInstallAnimation();
            });
            UpdateDisplays();
            
            TrackingManager.InstalledProduct(productId, productName);
            
            // End-of-queue popups appear only when the controller reports the install queue empty;
            // the last job's type chooses which popup.
            if (_penController.InstallQueueIsEmpty)
            {
                if (installType == InstallType.DownloadOnly)
                {
                    // Skipped while another popup is shown. Ticking the toggle sets
                    // ShowPCDownloadPopup to false, which stops the popup for later downloads.
                    if (PersistenceManager.Instance.ShowPCDownloadPopup && !MainUI.Instance.PopupIsShown())
                    {
                        MainUI.Instance.ShowPopup(new PCDownloadPopupData(
                            Localizer.Get("popup_error_pc_download_head"),
                            Localizer.Get("popup_error_pc_download_message"),
                            new PopupButtonData(Localizer.Get("popup_error_pc_download_button"), null),
                            new PopupToggleButtonData(Localizer.Get("popup_error_pc_download_toggle"),
                                toggled => PersistenceManager.Instance.ShowPCDownloadPopup = !toggled)));
                    }
                }
                else
                {
                    if (PersistenceManager.Instance.ShowInstallationsCompletedPopup)
                    {
                        MainUI.Instance.ShowPopup(new OneButtonTogglePopupData(
                            Localizer.Get("popup_installs_completed_head"),
                            Localizer.Get("popup_installs_completed_message"),
                            new PopupButtonData(Localizer.Get("popup_installs_completed_button"), null),
                            new PopupToggleButtonData(Localizer.Get("popup_installations_completed_toggle"),
                                toggled => PersistenceManager.Instance.ShowInstallationsCompletedPopup = !toggled)));
                    }  
                }
            }
        }

        /// <summary>
        /// Refreshes only the visible screens, while the pen screen and pen state region update
        /// every time.
        /// </summary>
        private void UpdateDisplays()
        {
            if (DownloadScreen.IsShown)
            {
                DownloadScreen.UpdateProductPanel();
            }

            if (CatalogScreen.IsShown)
            {
                CatalogScreen.UpdateProductPanel();
            }

            if (AudioScreen.IsShown)
            {
                AudioScreen.UpdateProductPanel();
            }

            if (ProductDetailOverlay.IsShown)
            {
                ProductDetailOverlay.UpdateDisplay();
            }

            PenScreen.UpdatePen();
            PenStateRegion.UpdatePen();
        }

        private void ShowUninstallAudioBusyPopup()
        {
            MainUI.Instance.ShowPopup(new BusyPopupData(LocalizationManager.Instance.Get("popup_pen_uninstall_audio_busy_head"), LocalizationManager.Instance.Get("popup_pen_uninstall_audio_busy_message")));
        }
        
        private void HideUninstallAudioBusyPopup()
        {
                MainUI.Instance.HidePopup(PopupKind.Busy);
        }

        #region Properties

        private PenState PenControllerState => _penController.CurrentState;
        private IPenService PenService => _penController.PenService;
        private UserController UserController => TiptoiServices.UserController;
        private ProductAnimator ProductAnimator => MainUI.Instance.ProductAnimator;
        /// <summary>
        /// Both queues are created by Wake; the public setters let other code replace them.
        /// </summary>
        public PenInstallQueue PenInstallQueue { get; set; }
        public PenAudioUninstallQueue PenAudioUninstallQueue { get; set; }
        private DownloadScreen DownloadScreen => _penController.DownloadScreen;
        private CatalogScreen CatalogScreen => _penController.CatalogScreen;
        private AudioScreen AudioScreen => _penController.AudioScreen;
        private PenScreen PenScreen => _penController.PenScreen;
        private ProductDetailOverlay ProductDetailOverlay => _penController.ProductDetailOverlay;
        private PenStateRegion PenStateRegion => _penController.PenStateRegion;
        private FrameFooter FrameFooter => _penController.FrameFooter;
        private DownloadQueueRegion DownloadQueueRegion => _penController.DownloadQueueRegion;
        private LocalizationManager Localizer => LocalizationManager.Instance;

        #endregion
    }
}
