/*
 * Loads the config, catalog, stock status and preview images, and downloads products. Config and
 * Catalog are Optionals, so callers check presence before reading them. DownloadProduct is the
 * only call that accepts a CancellationTokenSource.
 */
using System.Threading;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.BusinessLayer
{
    public interface IManagerService
    {
        Optional<Config> Config { get; }

        Optional<Catalog> Catalog { get; }

        Language Language { get; set; }

        void LoadConfig(OnComplete<Config> onComplete, OnError onError, OnProgress onProgress = null);

        void LoadCatalog(OnComplete<Catalog> onComplete, OnError onError, OnProgress onProgress = null);

        void PreloadPreviewImages(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        void LoadProductStockStatus(string productId, OnComplete<ProductStockStatus> onComplete, OnError onError, OnProgress onProgress = null);

        void DownloadProduct(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null);
    }
}
