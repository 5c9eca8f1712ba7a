/*
 * Unity component between the app controller and the manager service: it starts config, catalog,
 * preview-image and product-stock requests. Successful results go back to the
 * IManagerControllerAuthority passed to Wake, and failures go to a ManagerErrorHandler. Wake must
 * run first, because it sets the service and the error handler that every other member reads. The
 * component also compares the running application version with the versions in the loaded config
 * to tell whether an update is available or required.
 */
using System;
using UnityEngine;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using OnError = Garroza.Tiptoi.Common.OnError;
using OnProgress = Garroza.Tiptoi.Common.OnProgress;

namespace Garroza.Tiptoi.UILayer   
{
    public class ManagerController : MonoBehaviour
    {
        /// <summary>
        /// Receives the config, catalog and preview results. It is null until Wake runs.
        /// </summary>
        private IManagerControllerAuthority _appController;
        /// <summary>
        /// Holds a single pending stock-status callback. A second LoadProductStockStatus call made
        /// before the first result arrives replaces it.
        /// </summary>
        private ProductStockStatusComplete _onProductStockStatusComplete;

        public delegate void ProductStockStatusComplete(ProductStockStatus status);

        #region public members

        public void Wake(IManagerControllerAuthority appController)
        {
            _appController = appController;
            ManagerService = UnitySingleton<ManagerService>.Instance;
            ErrorHandler = new ManagerErrorHandler();
            ErrorHandler.Wake(this);
        }

        public static void Init()
        {
        }

        public void SetLanguage(Language language)
        {
            ManagerService.Language = language;
        }

        public Language GetLanguage()
        {
            return ManagerService.Language;
        }

        public void DownloadConfig()
        {
            // On success the config goes to the app controller. On failure the error handler logs
            // the exception, applies any language-switch backup and shows a popup.
            ManagerService.LoadConfig(OnConfigDownloadComplete, exception => {/*indicate error*/ ErrorHandler.OnRequestConfigError(exception); });
        }

        public void DownloadCatalog()
        {
            ManagerService.LoadCatalog(OnCatalogDownloadComplete, exception => {/*indicate error*/ ErrorHandler.OnRequestCatalogError(exception); });
        }

        public void PreloadPreviewImages()
        {
            // Nothing happens when no catalog is loaded, so neither the complete callback nor the
            // progress callback fires in that case.
            if (Catalog.IsPresent)
            {
                ManagerService.PreloadPreviewImages(OnPreloadPreviewImagesComplete, 
                                                    exception => { ErrorHandler.OnPreloadPreviewImagesError(exception); },
                                                    OnPreloadPreviewImagesProgress);
            }
        }

        /// <summary>
        /// Passes straight through to the service. The caller's own callbacks receive the result
        /// and any error, bypassing ManagerErrorHandler, and cancel may be null.
        /// </summary>
        public void Download(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, System.Threading.CancellationTokenSource cancel = null)
        {
            ManagerService.DownloadProduct(product, onComplete,onError, onProgress, cancel);
        }
        #endregion

        #region private members

        private void OnConfigDownloadComplete(Config config)
        {
            _appController.OnConfigDownloadComplete(config);
        }

        private void OnCatalogDownloadComplete(Catalog catalog)
        {
            _appController.OnCatalogDownloadComplete(catalog);
        }

        private void OnPreloadPreviewImagesProgress(float progress)
        {
            _appController.OnPreloadPreviewImagesProgress(progress);
        }

        private void OnPreloadPreviewImagesComplete(object obj)
        {
            _appController.OnPreloadPreviewImagesComplete();
        }

        public void LoadProductStockStatus(string productId, ProductStockStatusComplete onComplete)
        {
            _onProductStockStatusComplete = onComplete;
            ManagerService.LoadProductStockStatus(productId, OnLoadProductStockStatusComplete, ErrorHandler.OnProductStockStatusError);
        }

        /// <summary>
        /// Clears the stored callback after calling it, so it runs once per request.
        /// </summary>
        private void OnLoadProductStockStatusComplete(ProductStockStatus status)
        {
           _onProductStockStatusComplete(status);
           _onProductStockStatusComplete = null;
        }

        #endregion

        #region Provider

        private static int GetClientVersion()
        {
            return GetVersion(UnityEngine.Application.version);
        }
        /// <summary>
        /// Throws InvalidOperationException if no config is loaded. GetVersion throws the same
        /// exception if the version string cannot be parsed.
        /// </summary>
        private int GetNewestAvailableClientVersion()
        {
            if (!Config.IsPresent) throw new InvalidOperationException("Cannot get newest available manager version due to missing Config.");

            return GetVersion(Config.Get().Manager.Version);
        }

        private int GetMinimumRequiredClientVersion()
        {
            if (!Config.IsPresent) throw new InvalidOperationException("Cannot get minimum required manager version due to missing Config.");

            return GetVersion(Config.Get().MinManagerVersion);
        }

        private static int GetVersion(string version)
        {
            if (!VersionHelper.VersionIsParsable(version)) throw new InvalidOperationException("Version=" + version + " cannot be parsed.");

            return VersionHelper.VersionToInt(version);
        }

        #endregion

        #region public accessors

        public Optional<Config> Config
        {
            get
            {
                return ManagerService.Config;
            }
        }

        public Optional<Catalog> Catalog
        {
            get
            {
                return ManagerService.Catalog;
            }
        }

        #endregion

        private IManagerService ManagerService { get; set; }
        public ManagerErrorHandler ErrorHandler { get; private set; }

        /// <summary>
        /// Compares the parsed integer versions. The result is true only when the config's manager
        /// version is strictly greater than the running one, so equal versions give false. Throws
        /// when the config is missing or a version cannot be parsed.
        /// </summary>
        public bool UpdateIsAvailable
        {
            get
            {
                int thisVersion = GetClientVersion();
                int newestVersion = GetNewestAvailableClientVersion();
                UnityEngine.Debug.Log("UpdateIsAvailable(), newestVersion=" + newestVersion + ", thisVersion=" + thisVersion);

                return newestVersion > thisVersion;
            }
        }

        /// <summary>
        /// True when the config's minimum manager version is greater than the running version. A
        /// running version equal to the minimum is still accepted.
        /// </summary>
        public bool UpdateIsRequired
        {
            get
            {
                int thisVersion = GetClientVersion();
                int minimumRequired = GetMinimumRequiredClientVersion();

                return minimumRequired > thisVersion;
            }
        }
    }
}
