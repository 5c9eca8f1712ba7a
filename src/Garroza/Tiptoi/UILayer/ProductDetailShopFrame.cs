/*
 * Provides the shop widget of a product detail overlay for either a standard product or an audio
 * product. It shows the product name and, once expanded, loads stock status and price so the user
 * can add the product to the shopping cart. Wake must run first to cache rects and register button
 * and resize handlers. DisplayData stores the product and resets the frame to retracted. An
 * open-shop click or OnShow sets a loading trigger and requests stock status, and the callback
 * fills the texts and sets the loaded trigger. Animator triggers are set only while the animator
 * is active and enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Utilito;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using UnityEngine.EventSystems;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Each constructor fills one optional and leaves the other empty. DisplayData and
    /// LoadProductInfo check AudioProduct first, while the buy click checks StandardProduct first.
    /// </summary>
    public struct ProductDetailShopFrameData
    {
        private Optional<Product> _standardProduct;
        private Optional<AudioProduct> _audioProduct;

        public ProductDetailShopFrameData(Product standardProduct)
        {
            _standardProduct = Optional<Product>.Of(standardProduct);
            _audioProduct = Optional<AudioProduct>.Empty();
        }

        public ProductDetailShopFrameData(AudioProduct audioProduct)
        {
            _standardProduct = Optional<Product>.Empty();
            _audioProduct = Optional<AudioProduct>.Of(audioProduct);
        }

        public Optional<Product> StandardProduct
        {
            get { return _standardProduct; }
        }

        public Optional<AudioProduct> AudioProduct
        {
            get { return _audioProduct; }
        }
    }

    public class ProductDetailShopFrame : UIElement
    {
        /// <summary>
        /// Trigger names for the shop frame animator. RETRACTED is also compared as a state name in
        /// WidgetIsRetracted, so the animator's retracted state must carry that same name.
        /// </summary>
        public const string EXPAND_LOADING_ANIMATION_TRIGGER = "ExpandLoading";
        public const string EXPANDED_LOADING_ANIMATION_TRIGGER = "ExpandedLoading";
        public const string EXPAND_LOADED_ANIMATION_TRIGGER = "ExpandLoaded";
        public const string EXPAND_COMPLETE_ANIMATION_TRIGGER = "ExpandComplete";
        public const string RETRACTED_ANIMATION_TRIGGER = "Retracted";

        private const float SHOP_BUTTON_TO_TEXT_SPACING = 5f;

        /// <summary>
        /// Empty until the first DisplayData. LoadProductInfo does nothing while it is empty.
        /// </summary>
        private Optional<ProductDetailShopFrameData> _currentData;

        /// <summary>
        /// These are filled only by Localize in languages that support user functionality, and the
        /// stock callback reads them.
        /// </summary>
        private string _localizedInStockText;
        private string _localizedOutOfStockText;
        private string _localizedPriceTextFormat;

        private RectTransform _needSupplementRect;
        private RectTransform _openShopButtonRect;
        private RectTransform _productNameRect;
        private TipToiTextMesh _openShopButtonText;

        [InjectedComponent]
        [SerializeField]
        private Button _openShopButton;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _needSupplementTextMesh;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _shopLinkTextMesh;

        [Space]
        [InjectedComponent]
        [SerializeField]
        private Button _buySupplementButton;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _productNameTextMesh;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _inStockTextMesh;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _priceTextMesh;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _taxTextMesh;

        [InjectedComponent]
        [SerializeField]
        private Image _inStockIcon;

        [Space]
        [InjectedComponent]
        [SerializeField]
        private Animator _shopFrameAnimator;

        [InjectedComponent]
        [SerializeField]
        private Animator _busyIndicatorAnimator;

        [InjectedComponent]
        [SerializeField]
        private Image _widgetBackground;

        [InjectedComponent]
        [SerializeField]
        private RectTransform _widgetContainer;

        [Space]
        [InjectedAsset]
        [SerializeField]
        private Sprite _inStockIconSprite;

        [InjectedAsset]
        [SerializeField]
        private Sprite _outOfStockIconSprite;

        /// <summary>
        /// Set by DisplayData. Audio products reload stock on every OnShow, while standard products
        /// reload only when the frame is not retracted.
        /// </summary>
        private bool _isAudioProduct;

        public void Wake()
        {
            _currentData = Optional<ProductDetailShopFrameData>.Empty();

            _openShopButton.onClick.AddListener(OnOpenShopButtonClick);
            _buySupplementButton.onClick.AddListener(OnBuySupplementButtonClick);

            _needSupplementRect = _needSupplementTextMesh.GetComponent<RectTransform>();
            _openShopButtonRect = _openShopButton.GetComponent<RectTransform>();
            _productNameRect = _productNameTextMesh.GetComponent<RectTransform>();

            _openShopButtonText = _openShopButton.GetComponentInChildren<TipToiTextMesh>();

            // Each window resize re-measures the text-dependent layout.
            UserInterfaceController.OnWindowResized += OnScreenDimensionsChanged;
        }

        public void Localize()
        {
            // In languages without user functionality the whole frame is deactivated and the
            // localized strings keep their previous values.
            if(UserController.LanguageSupportsUserFunctionality)
            {
                Active = true;
                _needSupplementTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_need_supplement");
                _shopLinkTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_shop_link");
                _taxTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_tax_included");
                _localizedInStockText = LocalizationManager.Instance.Get("product_detail_overlay_in_stock");
                _localizedOutOfStockText = LocalizationManager.Instance.Get("product_detail_overlay_out_of_stock");
                _localizedPriceTextFormat = LocalizationManager.Instance.Get("product_detail_overlay_price_format");
            }
            else
            {
                Active = false;
            }

            // The layout depends on preferred text heights, so it is recomputed after the texts
            // change.
            OnScreenDimensionsChanged();
        }

        public void OnScreenDimensionsChanged()
        {
            UpdateLayout();
        }

        public void OnShow()
        {
            // A retracted standard-product frame stays as it is until the open-shop click expands
            // it.
            if(_isAudioProduct || !WidgetIsRetracted)
            {
                ReloadWidget();
            }
        }

        private void OnOpenShopButtonClick()
        {
            ExpandWidget();
        }

        private void OnBuySupplementButtonClick()
        {
            // Adding is refused with a popup when the cart is locked to the other kind: an Audio
            // lock blocks standard products and a Standard lock blocks audio products.
            Optional<Product> product = _currentData.Get().StandardProduct;
            Optional<AudioProduct> audioProduct = _currentData.Get().AudioProduct;

            if(product.IsPresent)
            {
                if(WebViewController.ShoppingCartLockMode == ShoppingCartLockMode.Audio)
                {
                    MainUI.Instance.ShowPopup(new OneButtonPopupData(Localizer.Get("popup_catalog_screen_forbidden_head"), Localizer.Get("popup_catalog_screen_forbidden_message"), new PopupButtonData(Localizer.Get("popup_catalog_screen_forbidden_button")), null, false));
                    return;
                }

                System.Action addToCartAction = new System.Action(() =>
                {
                    WebViewController.AddToCart(product.Get());
                });
                
                // For products in the Create category that are not in Starterset, when
                // PenSupportsRecordings is false, adding is deferred to the confirm button of a
                // two-button popup. The decline button carries no action.
                if((CategoryUtility.ProductIsOfCategory(product.Get(), ProductCategoryKind.Create) && !CategoryUtility.ProductIsOfCategory(product.Get(), ProductCategoryKind.Starterset)) && !TiptoiServices.PenController.PenSupportsRecordings)
                { 
                    MainUI.Instance.ShowPopup(new TwoButtonPopupData(Localizer.Get("popup_shop_create_head"), Localizer.Get("popup_shop_create_message"), new PopupButtonData(Localizer.Get("popup_shop_create_confirm"), addToCartAction), new PopupButtonData(Localizer.Get("popup_shop_create_decline"), null)));
                }
                else
                {
                    addToCartAction();
                }
            }
            else if(audioProduct.IsPresent)
            {
                if(WebViewController.ShoppingCartLockMode == ShoppingCartLockMode.Standard)
                {
                    MainUI.Instance.ShowPopup(new OneButtonPopupData(Localizer.Get("popup_audio_screen_forbidden_head"), Localizer.Get("popup_audio_screen_forbidden_message"), new PopupButtonData(Localizer.Get("popup_audio_screen_forbidden_button")), null, false));
                    return;
                }

                WebViewController.AddToCart(audioProduct.Get());
            }
        }

        /// <summary>
        /// Every new product resets the frame to retracted. Stock data for it is loaded only on
        /// expansion or OnShow.
        /// </summary>
        public void DisplayData(ProductDetailShopFrameData data)
        {
            _currentData = Optional<ProductDetailShopFrameData>.Of(data);

            if(!_currentData.IsPresent)
            {
                return;
            }

            // The name comes from the audio product when one is present, otherwise from the
            // standard product.
            _productNameTextMesh.Text = data.AudioProduct.IsPresent ? data.AudioProduct.Get().Name : data.StandardProduct.Get().Name;
            _isAudioProduct = data.AudioProduct.IsPresent;

            SetWidgetRetracted();
        }

        public void UpdateLayout()
        {
            _needSupplementRect.sizeDelta = _needSupplementRect.sizeDelta.CloneAndSetY(_needSupplementTextMesh.PreferredHeight);
            _openShopButtonRect.sizeDelta = _openShopButtonRect.sizeDelta.CloneAndSetY(_openShopButtonText.PreferredHeight);
            
            // The open-shop button is placed below the need-supplement text: the text's y, minus
            // its preferred height, minus 5 of spacing. For example, a text at y = -10 with height
            // 40 puts the button at y = -55.
            _openShopButtonRect.anchoredPosition  = new Vector2(_openShopButtonRect.anchoredPosition.x, _needSupplementTextMesh.AnchoredPosition.y - _needSupplementTextMesh.PreferredHeight - SHOP_BUTTON_TO_TEXT_SPACING);
        }

        /// <summary>
        /// Expanding starts from the retracted state, so it uses the ExpandLoading trigger.
        /// ReloadWidget uses ExpandedLoading for a frame that is already open. Both then request
        /// stock status.
        /// </summary>
        private void ExpandWidget()
        {
            if(_shopFrameAnimator.isActiveAndEnabled)
            {
                _shopFrameAnimator.SetTrigger(EXPAND_LOADING_ANIMATION_TRIGGER);
            }

            LoadProductInfo();
        }

        private void ReloadWidget()
        {
            if(_shopFrameAnimator.isActiveAndEnabled)
            {
                _shopFrameAnimator.SetTrigger(EXPANDED_LOADING_ANIMATION_TRIGGER);
            }

            LoadProductInfo();
        }

        private void SetWidgetRetracted()
        {
            if(_shopFrameAnimator.isActiveAndEnabled)
            {
                _shopFrameAnimator.SetTrigger(RETRACTED_ANIMATION_TRIGGER);
            }
        }

        /// <summary>
        /// Called when the expand animation completes. It sends a pointer-enter to the buy button
        /// if the pointer already rests on it, since the button appeared under a pointer that did
        /// not move.
        /// </summary>
        public void OnExpandedCompleteAnimationEvent()
        {
            CheckButtonHovering();
        }

        private void CheckButtonHovering()
        {
            PointerEventData eventData = TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
            GameObject hoveredGameObject = null;

            if(eventData != null)
            {
                hoveredGameObject = eventData.pointerCurrentRaycast.gameObject;
            }

            if(hoveredGameObject == _buySupplementButton.gameObject)
            {
                _buySupplementButton.OnPointerEnter(eventData);
            }
        }

        private void LoadProductInfo()
        {
            if(!_currentData.IsPresent)
            {
                return;
            }

            if(_busyIndicatorAnimator.isActiveAndEnabled)
            {
                // Restarts the Loading state on layer 0 from normalized time 0, even if it was
                // already running.
                _busyIndicatorAnimator.Play("Loading", 0, 0);
            }

            if(_currentData.Get().AudioProduct.IsPresent)
            {
                // The request uses the audio product's id when present, otherwise the standard
                // product's id. The result arrives in OnProducStockStatusLoaded.
                TiptoiServices.ManagerController.LoadProductStockStatus(_currentData.Get().AudioProduct.Get().Id, OnProducStockStatusLoaded);
            }
            else
            {
                TiptoiServices.ManagerController.LoadProductStockStatus(_currentData.Get().StandardProduct.Get().Id, OnProducStockStatusLoaded);
            }
        }

        private void OnProducStockStatusLoaded(ProductStockStatus status)
        {
            _priceTextMesh.Text = PriceFormatter.GetPrices(status);

            // Starting at true means any availability value not listed in the switch counts as in
            // stock.
            bool productIsInStock = true;

            switch(status.Availability)
            {
                case ProductAvailability.AVAILABLE :
                case ProductAvailability.FEW_AVAILABLE :
                {
                    productIsInStock = true;
                    break;
                }
                case ProductAvailability.UNAVAILABLE :
                case ProductAvailability.LOCAL_ONLY :
                {
                    productIsInStock = false;
                    break;
                }
            }

            _inStockTextMesh.Text = productIsInStock ? _localizedInStockText : _localizedOutOfStockText;
            _inStockIcon.sprite = productIsInStock ? _inStockIconSprite : _outOfStockIconSprite;

            // Out-of-stock products hide the buy button and the tax note.
            _buySupplementButton.gameObject.SetActive(productIsInStock);
            _taxTextMesh.gameObject.SetActive(productIsInStock);

            if(_shopFrameAnimator.isActiveAndEnabled)
            {
                _shopFrameAnimator.SetTrigger(EXPAND_LOADED_ANIMATION_TRIGGER);
            }
        }

        private bool WidgetIsRetracted
        {
            get
            {
                // With the animator inactive the frame counts as retracted. Otherwise the check is
                // whether the current state on layer 0 is named Retracted.
                if(_shopFrameAnimator.isActiveAndEnabled)
                {
                    return _shopFrameAnimator.GetCurrentAnimatorStateInfo(0).IsName(RETRACTED_ANIMATION_TRIGGER);
                }

                return true;
            }
        }
    }
}
