/*
 * Drives the in-app web view used for shop checkout and for plain URLs, and tracks shopping-cart
 * state. Wake must run first: it stores the container and margins, creates the error handler, and
 * resolves the checkout base URL from the deployment environment, with an optional --checkoutUrl
 * override. Cart actions require a logged-in user and send that user's bearer token. A single-cart
 * rule lets the cart hold either standard or audio products, enforced through _currentMode and
 * per-kind counts that SetItemsInCart keeps updated. The first show opens the overlay and creates
 * the native view; later shows reuse that view, and completion or cancellation destroys it.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Each constructor fills exactly one of the two Optionals and leaves the other Empty, so
    /// consumers check IsPresent to tell which kind of product they received.
    /// </summary>
    public struct WebViewData
    {
        private Optional<Product> _standardProduct;
        private Optional<AudioProduct> _audioProduct;

        public WebViewData(Product standardProduct)
        {
            _standardProduct = Optional<Product>.Of(standardProduct);
            _audioProduct = Optional<AudioProduct>.Empty();
        }

        public WebViewData(AudioProduct audioProduct)
        {
            _standardProduct = Optional<Product>.Empty();
            _audioProduct = Optional<AudioProduct>.Of(audioProduct);
        }

        public Optional<Product> StandardProduct => _standardProduct;

        public Optional<AudioProduct> AudioProduct => _audioProduct;
    }

    public static class WebViewController
    {
        private const string AddProductPath = "TTShoppingCartAdd.form?artikelnummer=";

        private const string ShoppingCartPath = "TTShoppingCart.form";

        private static string CheckoutBaseUrl;

        private static readonly IUserService _userService = UnitySingleton<UserService>.Instance;

        private static WebViewErrorHandler _errorHandler;
        private static Transform _webViewContainer;
        private static ShoppingCartLockMode _currentMode;

        private static int _standardProductsInCart;
        private static int _audioProductsInCart;

        public static WebViewErrorHandler ErrorHandler => _errorHandler;

        public static ShoppingCartLockMode ShoppingCartLockMode => _currentMode;

        public static bool IsVisible { get; private set; }

        public static Vector4 OriginalViewMargins { get; private set; }

        public static void Wake(Transform webViewContainer, Vector4 webViewMargin)
        {
            _webViewContainer = webViewContainer;
            _errorHandler = new WebViewErrorHandler();
            _currentMode = ShoppingCartLockMode.Unlocked;
            OriginalViewMargins = webViewMargin;

            // The staging or production checkout host is chosen by DeploymentEnvironment. A
            // command-line value, when present, replaces either one.
            CheckoutBaseUrl = DeploymentEnvironment.GetBackendString(
                                            "https://checkout-staging.example/",
                                            "https://checkout.example/");
            Optional<string> commandLineProperty = ReadCheckoutUrlFromCommandLine();
            if (commandLineProperty.IsPresent)
            {
                CheckoutBaseUrl = commandLineProperty.Get();
                if (!CheckoutBaseUrl.EndsWith("/", StringComparison.CurrentCultureIgnoreCase))
                {
                    CheckoutBaseUrl += "/";
                }
            }
        }

        public static void ShowCart()
        {
            if (!CheckMembership())
            {
                return;
            }

            ShowWebView(CheckoutBaseUrl + ShoppingCartPath, authorization: GetAuthFromCurrentUser());
        }

        /// <summary>
        /// Unlike the cart paths, this does no login check and sends no authorization header.
        /// </summary>
        public static void OpenInWebView(string url)
        {
            ShowWebView(url);
        }

        public static void AddToCart(Product product)
        {
            AddProductToCart(ShoppingCartLockMode.Standard, product.Id);
        }

        public static void AddToCart(AudioProduct product)
        {
            AddProductToCart(ShoppingCartLockMode.Audio, product.Id);
        }

        private static void AddProductToCart(ShoppingCartLockMode mode, string productID)
        {
            // A request made while the web view is already open is dropped without any message,
            // and the cart mode is not touched.
            if (IsVisible)
            {
                return;
            }

            if (!CheckMembership())
            {
                return;
            }

            // Unlocked accepts either kind. If the mode is Standard and an audio product is added,
            // the error popup appears and the mode stays Standard.
            if (_currentMode != ShoppingCartLockMode.Unlocked && _currentMode != mode)
            {
                ErrorHandler.OnWebViewModeError(new Exception("Attempt at breaking the single cart policy detected!"));
                return;
            }

            // The mode locks as soon as an add starts. It only returns to Unlocked through
            // SetItemsInCart once both counts reach zero.
            _currentMode = mode;
            var url = CheckoutBaseUrl;
            // An empty or null id opens the cart page instead of an add-to-cart URL.
            if (string.IsNullOrEmpty(productID))
            {
                url += ShoppingCartPath;
            }
            else
            {
                url += AddProductPath + productID;
            }

            ShowWebView(url, authorization: GetAuthFromCurrentUser());
        }

        private static void ShowWebView(string url, string authorization = null)
        {
            // If the view is already open, the native view just navigates to the new URL.
            if (IsVisible)
            {
                TipToiBindings.ShowWebView(url, authorization);
            }
            else
            {
                // IsVisible is set before the overlay finishes showing, so later calls take the
                // navigate branch instead of requesting the overlay again.
                IsVisible = true;
                MainUI.Instance.RequestShowOverlay(
                    ContentOverlayKind.WebView, new WebViewOverlayData(),
                    () =>
                    {
                        // The native view is created only inside the overlay's completion
                        // callback, using the margins captured in Wake.
                        TipToiBindings.CreateWebView(_webViewContainer, OriginalViewMargins);
                        TipToiBindings.ShowWebView(url, authorization);
                    });
            }
        }

        public static void Hide()
        {
            if (IsVisible)
            {
                DestroyWebView();
            }
        }

        private static void DestroyWebView()
        {
            IsVisible = false;
            MainUI.Instance.HideOverlay(ContentOverlayKind.WebView);
            TipToiBindings.DestroyWebView();
        }

        public static void OnDestroy()
        {
            // This destroys the native view with forceDestroy, regardless of IsVisible, and leaves
            // IsVisible and the overlay unchanged.
            TipToiBindings.DestroyWebView(forceDestroy: true);
        }

        public static void UpdateLayoutOnDpiChange(float dpiFactor)
        {
            TipToiBindings.UpdateWebViewLayoutOnDpiChange(dpiFactor, OriginalViewMargins);
        }

        /// <summary>
        /// With no user the badge shows 0. With a user in Unlocked mode, the switch matches no case
        /// and the badge keeps its previous value.
        /// </summary>
        public static void OnUpdateUser()
        {
            var user = TiptoiServices.CurrentUser.IsPresent ? TiptoiServices.CurrentUser.Get() : null;
            if (user == null)
            {
                UserHubRegion.ShopButton.CartItemCount = 0;
            }
            else
            {
                switch (_currentMode)
                {
                    case ShoppingCartLockMode.Standard:
                        UserHubRegion.ShopButton.CartItemCount = _standardProductsInCart;
                        break;
                    case ShoppingCartLockMode.Audio:
                        UserHubRegion.ShopButton.CartItemCount = _audioProductsInCart;
                        break;
                }
            }
        }

        /// <summary>
        /// Standard wins whenever its count is nonzero. For example, counts (0,0) give Unlocked,
        /// (2,0) give Standard, (0,3) give Audio, and (2,3) give Standard.
        /// </summary>
        private static void CheckAndUpdateMode()
        {
            if (_standardProductsInCart == 0 && _audioProductsInCart == 0)
            {
                _currentMode = ShoppingCartLockMode.Unlocked;
            }
            else
            {
                if (_standardProductsInCart != 0)
                {
                    _currentMode = ShoppingCartLockMode.Standard;
                }
                else
                {
                    _currentMode = ShoppingCartLockMode.Audio;
                }
            }
        }

        /// <summary>
        /// The count is stored under the kind of the current mode; in Unlocked mode it is
        /// discarded. For example, in Standard mode with a count of 0 and no audio items,
        /// CheckAndUpdateMode sets Unlocked, so the next add may pick either kind.
        /// </summary>
        public static void SetItemsInCart(int count)
        {
            switch (_currentMode)
            {
                case ShoppingCartLockMode.Standard:
                    _standardProductsInCart = count;
                    UserHubRegion.ShopButton.CartItemCount = _standardProductsInCart;
                    break;
                case ShoppingCartLockMode.Audio:
                    _audioProductsInCart = count;
                    UserHubRegion.ShopButton.CartItemCount = _audioProductsInCart;
                    break;
            }

            CheckAndUpdateMode();
        }

        public static void OnContinueShopping()
        {
            OnWebViewCompleted();
        }

        public static void OnShoppingCanceled()
        {
            OnWebViewCompleted();
        }

        public static void OnTiptoiMessageReceived(WebViewMessage message)
        {
            TiptoiLinkMessageHandler.Handle(message);
        }

        private static void OnWebViewCompleted()
        {
            DestroyWebView();
        }

        public static void OnShoppingCompleted()
        {
            DestroyWebView();
            // Licenses are reloaded after a purchase, once the web view is gone.
            TiptoiServices.UserController.LoadLicenses();
        }

        private static bool CheckMembership()
        {
            if (!UserIsPresent)
            {
                ErrorHandler.OnLoginError(new Exception("User Login required! Login with a user first!"));
                return false;
            }
            return true;
        }

        private static bool UserIsPresent => _userService.CurrentUser.IsPresent;

        /// <summary>
        /// This assumes a present user, so callers run CheckMembership first. Get on an empty
        /// Optional is not guarded here.
        /// </summary>
        private static string GetAuthFromCurrentUser()
        {
            var user = _userService.CurrentUser;
            return "Bearer " + user.Get().AccessToken;
        }

        /// <summary>
        /// Matching is a case-insensitive prefix test, and the last matching argument wins. The
        /// value taken is the segment between the first and second '=' of that argument.
        /// </summary>
        private static Optional<string> ReadCheckoutUrlFromCommandLine()
        {
            Optional<string> result = Optional<string>.Empty();
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--checkoutUrl=", StringComparison.CurrentCultureIgnoreCase))
                {
                    result = Optional<string>.OfNullable(args[i].Split('=')[1]);
                }
            }

            return result;
        }
    }
}
