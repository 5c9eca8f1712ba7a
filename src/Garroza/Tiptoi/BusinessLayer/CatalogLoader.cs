/*
 * Loads the catalog for a service, either reusing the stored one or downloading a fresh one from
 * the API. LoadCatalog keeps the three callbacks in properties, and DownloadCatalog then picks a
 * path. If a catalog is stored, it is reused only when it is not older than the catalog
 * modification time in the config. A missing config is loaded first, and an outdated catalog is
 * deleted; both cases then restart LoadCatalog. The reuse and download paths both end in Complete,
 * which builds game file clusters before calling OnComplete.
 */
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;
using static Garroza.Tiptoi.Common.CoroutineUtils;

namespace Garroza.Tiptoi.BusinessLayer
{
    public class CatalogLoader
    {
        private IManagerService Service { get; set; }
        private Optional<Config> Config { get => Service.Config; }
        private Optional<Catalog> Catalog { get => Service.Catalog; }
        private Language Language { get => Service.Language; }

        /// <summary>
        /// Set on every LoadCatalog call, so restarts keep the same callbacks, and a second outside
        /// call before the first finishes replaces them.
        /// </summary>
        private OnComplete<Catalog> OnComplete { get; set; }
        private OnError OnError { get; set; }
        private OnProgress OnProgress { get; set; }

        public CatalogLoader(IManagerService service)
        {
            Service = service;
        }

        public void LoadCatalog(OnComplete<Catalog> onComplete, OnError onError,
            OnProgress onProgress = null)
        {
            Debug.Log("LoadCatalog called");
            OnComplete = onComplete;
            OnError = onError;
            OnProgress = onProgress;
            DownloadCatalog();
        }

        private void DownloadCatalog()
        {
            if (Catalog.IsPresent)
                TryUsingStoredCatalog();
            else
                DownloadNewCatalog();
        }

        private void TryUsingStoredCatalog()
        {
            if (!Config.IsPresent)
            {
                Debug.Log("No config present, loading config first...");
                // The config passed to this callback is ignored; the restarted LoadCatalog reads
                // it back through Service.Config.
                Service.LoadConfig(config =>
                {
                    LoadCatalog(OnComplete, OnError, OnProgress);
                },
                OnError);
                return;
            }

            Debug.Log("Catalog already present, comparing modification times...\n"
                + $"presentCatalog modifiedAt={Catalog.Get().ModifiedAt}, configCatalog modifiedAt={Config.Get().CatalogModifiedAt}");
            // CompareTo below zero means the stored catalog was modified earlier than the config
            // says; an equal or later time counts as up to date.
            if (Catalog.Get().ModifiedAt.CompareTo(Config.Get().CatalogModifiedAt) < 0)
            {
                Debug.Log("Catalog outdated, loading new catalog...");
                // The outdated catalog is emptied before the restart, so the next DownloadCatalog
                // check sees no catalog and downloads.
                DataService.Instance.Catalog.SetEmptyAndDelete();
                LoadCatalog(OnComplete, OnError, OnProgress);
            }
            else
            {
                Debug.Log("Catalog up to date, using stored catalog");
                Complete(Catalog.Get());
            }
        }

        private void DownloadNewCatalog()
        {
            Debug.Log("No catalog present, loading catalog...");
            ApiAccessor.Instance.GetCatalog(Language.ToLocaleString(), skeleton =>
            {
                Catalog catalog = BusinessLayer.Catalog.FromSkeleton(skeleton);
                // Saved before completing, so a later LoadCatalog can take the stored path.
                DataService.Instance.Catalog.SetAndSave(catalog);
                Complete(catalog);
            }, OnError, progress =>
            {
                OnProgress?.Invoke(progress);
            });
        }

        private void Complete(Catalog catalog)
        {
            // Runs on the stored and the downloaded path alike, so OnComplete always receives a
            // catalog with clusters generated.
            catalog.GenerateGameFileClusters();
            OnComplete?.Invoke(catalog);
        }
    }
}
