/*
 * Owns the startup sequence and supplies the outside services it needs. Wake adds an
 * AppBootupSequence to this GameObject and passes itself in as the tools, and StartSequence starts
 * it with a fixed order of phases. Requests from phases go to the manager and app controllers.
 * Their results come back through the On methods and are forwarded to the sequence, while
 * completed phases and progress reports move the startup cover's progress bar.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class AppControllerBootupDivision : MonoBehaviour, IAppBootupSequenceTools
    {
        public void Wake(AppController appController)
        {
            _appController = appController;
            _bootupSequence = gameObject.AddComponent<AppBootupSequence>().GetComponent<AppBootupSequence>();
            _bootupSequence.Wake(this, OnPhaseComplete, OnSequenceComplete);
        }

        public void StartSequence()
        {
            _bootupSequence.DoStart(GetDefaultBootupSequence());
        }

        /// <summary>
        /// This list, not the enum's declaration order, decides the run order; here Tracking runs
        /// before CatalogRequest.
        /// </summary>
        private List<AppBootupPhaseKind> GetDefaultBootupSequence()
        {
            return new List<AppBootupPhaseKind>
            {
                AppBootupPhaseKind.LanguageInit,
                AppBootupPhaseKind.ConfigRequest,
                AppBootupPhaseKind.ManagerUpdate,
                AppBootupPhaseKind.Tracking,
                AppBootupPhaseKind.CatalogRequest,
                AppBootupPhaseKind.PictureLoading,
                AppBootupPhaseKind.PenUpdate,
                AppBootupPhaseKind.UserLogin
            };
        }

        /// <summary>
        /// A completed phase fills its whole share of the cover; for the last of eight phases that
        /// is 7/8 + 1/8 = 1.
        /// </summary>
        private void OnPhaseComplete(AppBootupPhaseKind kind)
        {
            UpdateStartupCover(kind, 1);
        }

        private void OnSequenceComplete()
        {
            _appController.OnAppBootupComplete();
        }

        public void RequestConfig()
        {
            ManagerController.DownloadConfig();
        }

        public void RequestCatalog()
        {
            ManagerController.DownloadCatalog();
        }

        public void RequestIndexing(Garroza.Tiptoi.BusinessLayer.Catalog catalog)
        {
            _appController.RequestIndexing(catalog);
        }

        public void RequestPreviewImagePreload()
        {
            ManagerController.PreloadPreviewImages();
        }

        public bool GetHasConnectedPen()
        {
            return PenController.CurrentPen.IsPresent;
        }

        public void OnConfigReceived(BusinessLayer.Config config)
        {
            _bootupSequence.OnConfigReceived(config);
        }

        public void OnCatalogReceived(Garroza.Tiptoi.BusinessLayer.Catalog catalog)
        {
            _bootupSequence.OnCatalogReceived(catalog);
        }

        /// <summary>
        /// The cover moves even when the catalog phase is not the current one, unlike picture
        /// loading below, which checks the executing kind first.
        /// </summary>
        public void OnIndexCatalogProgress(float progress)
        {
            _bootupSequence.OnIndexCatalogProgress(progress);
            
            UpdateStartupCover(AppBootupPhaseKind.CatalogRequest, progress);
        }

        public void OnIndexCatalogComplete()
        {
            UpdateStartupCover(AppBootupPhaseKind.CatalogRequest, 1);
            _bootupSequence.OnIndexCatalogComplete();
        }

        public void OnPreloadPreviewImagesProgress(float progress)
        {
            _bootupSequence.OnPreloadPreviewImagesProgress(progress);
            
            // Without this check, a late report would set the bar back to the picture-loading
            // share after a later phase had already advanced it.
            if (_bootupSequence.IsExecutingPhase && _bootupSequence.ExecutingPhaseKind == AppBootupPhaseKind.PictureLoading)
            {
                UpdateStartupCover(AppBootupPhaseKind.PictureLoading, progress);
            }
        }

        public void OnPreloadPreviewImagesComplete()
        {
            _bootupSequence.OnPreloadPreviewImagesComplete();
        }

        public void OnPenStartupComplete()
        {
            _bootupSequence.OnPenStartupComplete();
        }

        public void OnLoginFailed()
        {
            _bootupSequence.OnLoginFailed();
        }

        /// <summary>
        /// Maps one phase's progress onto the whole sequence. Each phase owns 1/SequenceCount of
        /// the bar, and a phase's part starts at the sum of the shares before it. With the default
        /// eight phases, CatalogRequest at index 4 with progress 0.5 gives 0.125*4 + 0.125*0.5 =
        /// 0.5625. Negative progress counts as 0, and values above 1 are not capped.
        /// </summary>
        private void UpdateStartupCover(AppBootupPhaseKind currentPhaseKind, float progress)
        {
            float coverProgress = 0.0f;
            
            progress = Mathf.Max(progress, 0.0f);
            
            // Max with 1 avoids a division by zero once the sequence has been cleared and
            // SequenceCount is 0.
            float partition = 1.0f / Mathf.Max(_bootupSequence.SequenceCount, 1);
            float previousPhasesPart = _bootupSequence.GetPhaseByKind(currentPhaseKind).SequenceIndex * partition;
            float currentPhasePart = partition * progress;
            
            coverProgress = previousPhasesPart + currentPhasePart;
            
            MainUI.Instance.UpdateBootupCoverProgress(coverProgress);
        }

        private ManagerController ManagerController => TiptoiServices.ManagerController;
        
        private UserController UserController => TiptoiServices.UserController;
        
        private PenController PenController => TiptoiServices.PenController;
        
        private SearchEngine SearchEngine => _appController.SearchEngine;

        private AppBootupSequence _bootupSequence;
        
        private AppController _appController;
    }
}
