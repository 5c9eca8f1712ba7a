/*
 * Turns navigation messages sent from the web view into app actions: opening a product detail
 * overlay, a catalog screen with a search preset, the settings overlay, or the download tutorial.
 * Wake fills a struct of navigation delegates, and Handle dispatches each message to one of them
 * based on its Action. Handle depends on Wake having run, because before that the delegates are
 * unset. Catalog links carry optional query, category, sort and age parameters, and each one is
 * read independently from the message's Parameter dictionary.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using Product = Garroza.Tiptoi.BusinessLayer.Product;

namespace Garroza.Tiptoi.UILayer
{
    public static class TiptoiLinkMessageHandler
    {
        /// <summary>
        /// Bundles the navigation callbacks so Handle calls through delegates instead of reaching
        /// into MainUI directly.
        /// </summary>
        private struct ManagerControl
        {
            public System.Action<Product, InstallRequester> DownloadProduct { get; private set; }
            public System.Action<Product> ShowInProductDetailOverlay { get; private set; }
            public System.Action<CatalogScreen.SearchPreset> ShowInCatalogScreen { get; private set; }
            public System.Action ShowSettingsOverlay { get; private set; }
            public System.Action ShowTutorialOverlay { get; private set; }

            public ManagerControl(System.Action<Product, InstallRequester> downloadProduct,
                System.Action<Product> showInProductDetailOverlay, System.Action<CatalogScreen.SearchPreset> showInCatalogScreen,
                System.Action showSettingsOverlay, System.Action showTutorialOverlay)
            {
                DownloadProduct = downloadProduct;
                ShowInProductDetailOverlay = showInProductDetailOverlay;
                ShowInCatalogScreen = showInCatalogScreen;
                ShowSettingsOverlay = showSettingsOverlay;
                ShowTutorialOverlay = showTutorialOverlay;
            }
        }

        private static ManagerControl _managerControl;

        public static void Wake()
        {
            // The lambdas look up MainUI.Instance when they are invoked, not when Wake runs, so
            // MainUI only needs to exist by the time a message arrives.
            _managerControl = new ManagerControl(
                TiptoiServices.PenController.OnInstallProductInput,
                product => MainUI.Instance.RequestShowOverlay(
                    ContentOverlayKind.ProductDetail, new ProductDetailOverlayData(product)),
                (preset) => MainUI.Instance.RequestShowScreen(
                    ContentScreenKind.Catalog, Optional<ContentScreenData>.Of(CatalogScreenData.FromSearchPreset(preset))),
                () => MainUI.Instance.RequestShowOverlay(
                    ContentOverlayKind.Settings, new SettingsOverlayData()),
                () => MainUI.Instance.RequestShowOverlay(
                    ContentOverlayKind.Tutorial, new TutorialOverlayData(TutorialKind.Download)));
        }

        public static void Handle(WebViewMessage message)
        {
            // Actions that match none of the four checks are ignored without any logging.
            if (IsProductLink(message))
            {
                // The "id" parameter is used both for the catalog lookup and for tracking;
                // tracking records it as found on the Download screen through a marketing tile.
                var productOptional = GetProductIdParameter(message);
                _managerControl.ShowInProductDetailOverlay(CatalogManager.Instance.Accessor.GetProduct(productOptional.Get()));
                TrackingManager.FoundProduct(ContentScreenKind.Download, FoundProductMethod.MarketingTile, productOptional.Get());
            }
            else if (IsCatalogLink(message))
            {
                var preset = ConstructSearchPreset(message);
                _managerControl.ShowInCatalogScreen(preset);
            }
            else if (IsSettingsLink(message))
            {
                _managerControl.ShowSettingsOverlay();
            }
            else if (IsTutorialLink(message))
            {
                _managerControl.ShowTutorialOverlay();
            }
        }


        private static bool IsProductLink(WebViewMessage message)
        {
            return message.Action == WebViewMessage.MessageAction.PRODUCT;
        }

        private static bool IsCatalogLink(WebViewMessage message)
        {
            return message.Action == WebViewMessage.MessageAction.CATALOG;
        }

        private static bool IsSettingsLink(WebViewMessage message)
        {
            return message.Action == WebViewMessage.MessageAction.SETTINGS;
        }

        private static bool IsTutorialLink(WebViewMessage message)
        {
            return message.Action == WebViewMessage.MessageAction.TUTORIAL;
        }

        /// <summary>
        /// Returns Empty when the key is absent; when it is present, the value is passed through
        /// unchanged with no trimming or validation.
        /// </summary>
        private static Optional<string> GetProductIdParameter(WebViewMessage message)
        {
            var result = Optional<string>.Empty();
            if (message.Parameter.ContainsKey("id"))
            {
                result = Optional<string>.Of(message.Parameter["id"]);
            }

            return result;
        }

        private static Optional<string> GetCatalogQueryParameter(WebViewMessage message)
        {
            var result = Optional<string>.Empty();
            if (message.Parameter.ContainsKey("query"))
            {
                result = Optional<string>.Of(message.Parameter["query"]);
            }

            return result;
        }

        private static Optional<string> GetCatalogCategoryParameter(WebViewMessage message)
        {
            var result = Optional<string>.Empty();
            if (message.Parameter.ContainsKey("category"))
            {
                result = Optional<string>.Of(message.Parameter["category"]);
            }
            return result;
        }

        /// <summary>
        /// A sort value that is present but unrecognized still yields a non-empty Optional, and it
        /// resolves to Newest.
        /// </summary>
        private static Optional<ProductSortingKind> GetCatalogSortParameter(WebViewMessage message)
        {
            var result = Optional<ProductSortingKind>.Empty();
            if (message.Parameter.ContainsKey("sort"))
            {
                result = Optional<ProductSortingKind>.Of(GetSortingKindByParameter(message.Parameter["sort"]));
            }

            return result;
        }

        /// <summary>
        /// A present "age" always produces a value. Both "all" and unparsable text become Of(-1),
        /// not Empty.
        /// </summary>
        private static Optional<int> GetCatalogAgeParameter(WebViewMessage message)
        {
            var result = Optional<int>.Empty();
            if (message.Parameter.ContainsKey("age"))
            {
                result = Optional<int>.Of(GetAgeByParameter(message.Parameter["age"]));
            }

            return result;
        }

        /// <summary>
        /// Each field is filled on its own, so a message carrying only "query" produces a preset
        /// whose Category, Sorting and Age are Empty.
        /// </summary>
        public static CatalogScreen.SearchPreset ConstructSearchPreset(WebViewMessage message)
        {
            return new CatalogScreen.SearchPreset
            {
                Query = GetCatalogQueryParameter(message),
                Category = GetCatalogCategoryParameter(message),
                Sorting = GetCatalogSortParameter(message),
                Age = GetCatalogAgeParameter(message)
            };
        }

        /// <summary>
        /// string.Equals(string) compares ordinally and is case-sensitive. So "az" gives
        /// Alphabetical, while "AZ", "date" and any other text give Newest.
        /// </summary>
        private static ProductSortingKind GetSortingKindByParameter(string parameter)
        {
            if (parameter.Equals("az")) return ProductSortingKind.Alphabetical;

            if (parameter.Equals("date")) return ProductSortingKind.Newest;

            return ProductSortingKind.Newest;
        }

        /// <summary>
        /// For example, "all" gives -1, "6" gives 6, and "abc" also gives -1, so a caller cannot
        /// tell "all" apart from bad input.
        /// </summary>
        private static int GetAgeByParameter(string parameter)
        {
            if (parameter.Equals("all")) return -1;

            if (int.TryParse(parameter, out int age))
            {
                return age;
            }

            return -1;
        }
    }
}
