/*
 * A singleton that exposes config, catalog and language from DataService and fronts API calls for
 * them. Config and Catalog are read fresh from DataService on each access. Changing Language
 * deletes the stored config and catalog, so the next load fetches both for the new language.
 * LoadConfig fetches the config for the current language and operating system, then converts and
 * saves it. Catalog loading goes to a CatalogLoader that is given this service. Preview preloading
 * and product downloads need a loaded catalog and run as coroutines on this object.
 */
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;
using System.Threading;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    public class ManagerService : UnitySingleton<ManagerService>, IManagerService
    {
        private static DataService DataService => DataService.Instance;
        private static ApiAccessor ApiAccessor => ApiAccessor.Instance;

        private CatalogLoader CatalogLoader { get; set; }

        public Optional<Config> Config { get => DataService.Config.GetOptional(); }

        public Optional<Catalog> Catalog { get => DataService.Catalog.GetOptional(); }

        public Language Language
        {
            get
            {
                if (DataService.Language.HasValue)
                {
                    return DataService.Language.Get();
                }
                // Returned when no language has been stored yet.
                return Language.UNINITIALIZED;
            }
            set
            {
                // Compared through the getter, so a first set from an unstored language clears the
                // cache unless the value is UNINITIALIZED.
                if (Language != value)
                {
                    Debug.Log($"Setting manager language to {value}, deleting stored config and catalog.");
                    DataService.Config.SetEmptyAndDelete();
                    DataService.Catalog.SetEmptyAndDelete();
                }
                else
                {
                    Debug.Log("Language set to the same value as before, won't clear cache");
                }
                // Saved in both branches, so the stored value always matches the last assignment.
                DataService.Language.SetAndSave(value);
            }
        }

        public override void Awake()
        {
            base.Awake();
            // Created here, so LoadCatalog works only after Awake has run.
            CatalogLoader = new CatalogLoader(this);
            Debug.Log("ManagerService initialized");
        }

        public void LoadConfig(OnComplete<Config> onComplete, OnError onError,
            OnProgress onProgress = null)
        {
            Debug.Log("LoadConfig called");
            ApiAccessor.GetConfig(Language.ToLocaleString(), PlatformHelper.GetOperatingSystem(), skeleton =>
            {
                // Conversion and save errors go to onError instead of escaping the API callback;
                // an exception thrown by onComplete also lands there.
                try {
                    Config config = BusinessLayer.Config.FromSkeleton(skeleton);
                    DataService.Config.SetAndSave(config);
                    onComplete?.Invoke(config);
                } catch (System.Exception ex) {
                    onError?.Invoke(ex);
                }
            }, onError, progress =>
            {
                onProgress?.Invoke(progress);
            });
        }

        public void LoadCatalog(OnComplete<Catalog> onComplete, OnError onError,
            OnProgress onProgress = null)
        {
            CatalogLoader.LoadCatalog(onComplete, onError, onProgress);
        }

        public void PreloadPreviewImages(OnComplete<object> onComplete, OnError onError,
            OnProgress onProgress = null)
        {
            // Catalog is re-read from DataService for the Get below, so it must still be present
            // at that point.
            if (!Catalog.IsPresent)
            {
                onError?.Invoke(new System.InvalidOperationException("No catalog present, call LoadCatalog first"));
                return;
            }

            CoroutineUtils.StartSmoothCoroutine(this, Catalog.Get().PreloadPreviewImages(onComplete, onError, onProgress));
        }

        public void LoadProductStockStatus(string productId, OnComplete<ProductStockStatus> onComplete,
            OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"LoadProductStockStatus called with productId={productId}");
            ApiAccessor.GetProductStockStatus(Language.ToLocaleString(), productId, skeleton =>
            {
                // Unlike LoadConfig, this has no try, so a conversion error is not routed to
                // onError here.
                onComplete?.Invoke(ProductStockStatus.FromSkeleton(skeleton));
            }, onError, onProgress);
        }

        public void DownloadProduct(Product product, OnComplete<Product> onComplete, OnError onError,
            OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            if (!Catalog.IsPresent)
            {
                onError?.Invoke(new System.InvalidOperationException("No catalog present, call LoadCatalog first"));
                return;
            }

            // The cancel source is passed through to the catalog's download coroutine.
            CoroutineUtils.StartSmoothCoroutine(this, Catalog.Get().Download(product, onComplete, onError, onProgress, cancel));
        }
    }
}
