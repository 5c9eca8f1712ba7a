/*
 * Shows the details of either a catalog product or an audio product, and fills the install button,
 * name, tags, licenses, description, image, sample player and shop frame from the overlay data.
 * Wake must run first: it stores the close callback and the install handler and wakes the child
 * panels. SetData passes the data to the install button and the shop frame, and UpdateDisplay
 * refreshes every child before recomputing the layout. The layout is a top-down chain: the name's
 * position depends on the install button, the tags sit under the name, and the description fills
 * the space between the tags and the license panel. The shop frame sits under the sample player.
 * While the overlay is shown, window resizes trigger a new layout and unconsumed mouse scrolls go
 * to the description.
 */
using System;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductDetailOverlay : ContentOverlay, IProductAnimatorSource, IFallbackScrollable
    {
        [InjectedComponent]
        [SerializeField] private ProductImage _productImage;
        [InjectedComponent]
        [SerializeField] private ProductDetailInstallButton _installButton;
        [InjectedComponent]
        [SerializeField] private ProductDetailTagPanel _tagPanel;
        [InjectedComponent]
        [SerializeField] private ProductDetailLicensePanel _licensePanel;
        [InjectedComponent]
        [SerializeField] private ProductDetailShopFrame _shopFrame;
        [InjectedComponent]
        [SerializeField] private ProductDetailSamplePlayer _samplePlayer;
        [InjectedComponent]
        [SerializeField] private ScrollRect _descriptionScrollRect;
        [InjectedComponent]
        [SerializeField] private Scrollbar _scrollbar;

        [Space]
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _productNameTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _productDescriptionTextMesh;

        [Space]
        [InjectedComponent]
        [SerializeField] private RectTransform _contentRect;
        [InjectedComponent]
        [SerializeField] private RectTransform _productNameRect;
        [InjectedComponent]
        [SerializeField] private RectTransform _productDescrScrollViewRect;
        [InjectedComponent]
        [SerializeField] private RectTransform _productDescrScrollContentRect;
        [InjectedComponent]
        [SerializeField] private RectTransform _productVisualizationRect;

        /// <summary>
        /// Upper limit for the content width; a narrower overlay uses its own width instead, so
        /// 1600 gives 1200 and 900 gives 900.
        /// </summary>
        private const float CONTENT_RECT_MAX_WIDTH = 1200f;
        
        /// <summary>
        /// Combined with the spacing below, a visible install button puts the name at y = -(60 +
        /// 30) = -90; otherwise the name sits at -9.
        /// </summary>
        private const float INSTALL_BUTTON_MIN_Y = 60f;
        private const float INSTALL_BUTTON_TO_NAME_SPACING = 30f;
        private const float NAME_TO_TAGS_SPACING = 30f;
        private const float DESCRIPTION_VERTICAL_PADDING = 30f;
        private const float SAMPLE_PLAYER_VERTICAL_SPACING = 10f;
        private const float SHOP_FRAME_VERTICAL_SPACING = 10f;
        
        
        /// <summary>
        /// Called with this overlay's kind when the close button is pressed; it is only set in
        /// Wake.
        /// </summary>
        private Action<ContentOverlayKind> _onCloseCallback;
        private IPenInstallRequestHandler _penInstallRequestHandler;
        
        
        
        /// <summary>
        /// Must run before the overlay is used. The install button gets OnInstallButtonClick as its
        /// click handler, and the sample player receives this overlay.
        /// </summary>
        public void Wake(Action<ContentOverlayKind> onCloseCallback, IPenInstallRequestHandler penInstallRequestHandler)
        {
            base.Wake();
            _onCloseCallback = onCloseCallback;
            _penInstallRequestHandler = penInstallRequestHandler;
            
            _installButton.Wake(OnInstallButtonClick);
            _tagPanel.Wake();
            _samplePlayer.Wake(this);
            _shopFrame.Wake();
        }

        /// <summary>
        /// Localizes only the child panels; the name and description come straight from the data.
        /// </summary>
        public override void Localize()
        {
            _shopFrame.Localize();
            _installButton.Localize();
            _licensePanel.Localize();
            _samplePlayer.Localize();
        }

        protected override void OnShow()
        {
            base.OnShow();
            _shopFrame.OnShow();
            // Scrolls the description back to the top each time the overlay opens, so the previous
            // product's scroll offset is not kept.
            _descriptionScrollRect.content.anchoredPosition = Vector2.zero;
            // Paired with the unsubscription in OnHide so that repeated show/hide cycles don't
            // stack handlers or lay out a hidden overlay.
            UserInterfaceController.OnWindowResized += OnWindowResized;
            // Scroll events that no other element consumes arrive in OnFallbackScroll and are
            // forwarded to the description.
            MouseInputs.Scrolling.SubscribeToFallbackScrolls(this);
        }

        protected override void OnHide()
        {
            base.OnHide();
            _samplePlayer.OnHide();
            UserInterfaceController.OnWindowResized -= OnWindowResized;
            MouseInputs.Scrolling.UnsubscribeFromFallbackScrolls(this);
        }

        public override void SetData(ContentOverlayData dataToDisplay)
        {
            // The cast yields null for any other data type. The install button is given the data
            // before the base class stores it.
            _installButton.Data = dataToDisplay as ProductDetailOverlayData;
            base.SetData(dataToDisplay);
            // Reads Data, which comes from the value the base class stored, so it must come after
            // base.SetData.
            DisplayShopFrame();
        }

        /// <summary>
        /// Content goes in before UpdateLayout because the layout reads the new texts' preferred
        /// heights and the sample player's active state.
        /// </summary>
        public override void UpdateDisplay()
        {
            DisplayInstallButton();
            DisplayProductName();
            DisplayTagPanel();
            DisplayLicensePanel();
            DisplayProductDescription();
            DisplayProductImage();
            DisplaySamplePlayer();
            UpdateLayout();
        }

        /// <summary>
        /// Only audio entries depend on licenses. With no current licenses, an empty collection
        /// replaces the list, and the overlay is then fully redrawn.
        /// </summary>
        public void UpdateLicenses()
        {
            if (!Data.ContainsAudioData)
            {
                return;
            }

            Data.Licenses = TiptoiServices.CurrentLicenses.IsPresent ? TiptoiServices.CurrentLicenses.Get() : new() ;
            UpdateDisplay();
        }
        

        #region Display update

        private void DisplayInstallButton()
        {
            _installButton.UpdateDisplay();
        }

        private void DisplayProductName()
        {
            _productNameTextMesh.Text = Data.Name;
        }

        private void DisplayTagPanel()
        {
            if (Data.ContainsAudioData)
            {
                _tagPanel.UpdateDisplay(Data.Audio.Get());
            }
            else
            {
                _tagPanel.UpdateDisplay(Data.Product.Get());
            }
        }

        private void DisplayProductDescription()
        {
            _productDescriptionTextMesh.Text = Data.Description;
        }

        private void DisplayLicensePanel()
        {
            _licensePanel.UpdateDisplay(Data);
        }

        private void DisplayProductImage()
        {
            _productImage.Image = Data.Picture;
        }
        
        private void DisplaySamplePlayer()
        {
            // The sample player is active only for audio. UpdateShopFrameLayout later checks this
            // state to decide whether to leave room for the player.
            _samplePlayer.gameObject.SetActive(Data.ContainsAudioData);
        }

        private void DisplayShopFrame()
        {
            if (Data.ContainsAudioData)
            {
                _shopFrame.DisplayData(new ProductDetailShopFrameData(Data.Audio.Get()));
            }
            else
            {
                _shopFrame.DisplayData(new ProductDetailShopFrameData(Data.Product.Get()));
            }
        }

        #endregion
        
        #region Layout Update
        
        private void OnWindowResized()
        {
            UpdateLayout();
        }
        
        /// <summary>
        /// Each step reads positions written by an earlier one: name, then tags, then description.
        /// Separately, the image comes before the sample player, which comes before the shop frame.
        /// </summary>
        private void UpdateLayout()
        {
            UpdateContentLayout();
            UpdateProductNameLayout();
            UpdateTagPanelLayout();
            UpdateProductDescriptionLayout();
            UpdateLicensePanelLayout();
            UpdateProductImageLayout();
            UpdateSamplePlayerLayout();
            UpdateShopFrameLayout();
        }

        private void UpdateContentLayout()
        {
            // The width is capped at CONTENT_RECT_MAX_WIDTH, and the size delta's height is set to
            // 0.
            _contentRect.sizeDelta = new Vector2(Mathf.Min(CONTENT_RECT_MAX_WIDTH, GetComponent<RectTransform>().rect.width), 0);
        }

        private void UpdateProductNameLayout()
        {
            float namePosY = _installButton.IsVisible ? -INSTALL_BUTTON_TO_NAME_SPACING + -INSTALL_BUTTON_MIN_Y : -9f;
            
            _productNameRect.anchoredPosition =
                _productNameRect.anchoredPosition.CloneAndSetY(namePosY);
            // The height follows the text's preferred height, because the tag panel is positioned
            // from this sizeDelta.y.
            _productNameRect.sizeDelta = new Vector2(_productNameRect.sizeDelta.x, _productNameTextMesh.PreferredHeight);
        }

        private void UpdateTagPanelLayout()
        {
            var nameRect = _productNameRect;
            // Tag top = name y - name height - 30. For example, a name at -90 with a height of 50
            // puts the tags at -170.
            _tagPanel.AnchoredPosition=
                _tagPanel.AnchoredPosition.CloneAndSetY(nameRect.anchoredPosition.y - nameRect.sizeDelta.y - NAME_TO_TAGS_SPACING);
            // Recomputes the tag panel's height from its wrapped rows; the description layout
            // reads that rect height next.
            _tagPanel.UpdateLayout();
        }
        
        private void UpdateProductDescriptionLayout()
        {
            // For audio, the bottom offset reserves the license panel's height plus 30 padding;
            // for products it is 0, so the description reaches the bottom.
            var labelHeight = Data.ContainsAudioData? _licensePanel.GetComponent<RectTransform>().sizeDelta.y + DESCRIPTION_VERTICAL_PADDING : 0;
            // The top edge lies 30 below the tag panel's bottom. Tags at -170 with a height of 40
            // give an offsetMax.y of -240.
            _productDescrScrollViewRect.offsetMax = new Vector2(0, 
                _tagPanel.AnchoredPosition.y - _tagPanel.RectTransform.rect.height - DESCRIPTION_VERTICAL_PADDING
            );

            _productDescrScrollViewRect.offsetMin = _productDescrScrollViewRect.offsetMin.CloneAndSetY(labelHeight);
            
            // The scroll content gets the full text height so the scroll rect can reach the end of
            // the description.
            _productDescrScrollContentRect.sizeDelta = new Vector2(_productDescrScrollContentRect.sizeDelta.x,
                _productDescriptionTextMesh.PreferredHeight);
        }

        private void UpdateLicensePanelLayout()
        {
            _licensePanel.UpdateLayout(Data);
        }

        /// <summary>
        /// Adding back the current bottom offset gives the height available at offset 0. If that is
        /// taller than the width, the bottom is raised to make the area square. Example: width 400,
        /// rect height 500 and offset 100 give 600, so the offset becomes 200 and the rect height
        /// becomes 400.
        /// </summary>
        private void UpdateProductImageLayout()
        {
            float width = _productVisualizationRect.rect.width;
            float height = _productVisualizationRect.rect.height + _productVisualizationRect.offsetMin.y;
            
            if (height > width)
            {
                _productVisualizationRect.offsetMin =
                    _productVisualizationRect.offsetMin.CloneAndSetY(height - width);
            }
            else
            {
                _productVisualizationRect.offsetMin =
                    _productVisualizationRect.offsetMin.CloneAndSetY(0);
            }
        }

        private void UpdateSamplePlayerLayout()
        {
            // Puts the sample player's y at the visualization's bottom edge (visualization y minus
            // its height).
            _samplePlayer.AnchoredPosition = _samplePlayer.AnchoredPosition.CloneAndSetY(_productVisualizationRect.anchoredPosition.y - _productVisualizationRect.rect.height);
        }

        private void UpdateShopFrameLayout()
        {
            // Below an active sample player, otherwise at the player's y. Example: player at -400
            // with height 80 gives -480, then -490 after the 10 spacing.
            float shopFrameY = _samplePlayer.AnchoredPosition.y -
                               (_samplePlayer.gameObject.activeSelf
                                   ? _samplePlayer.RectTransform.rect.height : 0);
            _shopFrame.RectTransform.anchoredPosition =
                new Vector2(_shopFrame.RectTransform.anchoredPosition.x, shopFrameY - SHOP_FRAME_VERTICAL_SPACING);
            _shopFrame.UpdateLayout();
        }
        
        #endregion
        

        protected override void OnCloseButtonClick()
        {
            _onCloseCallback.Invoke(OverlayKind);
        }
        
        private void OnInstallButtonClick()
        {
            // Uses the first license whose Content equals the audio. If none matches, an error is
            // logged and the handler still receives a null license.
            if (Data.ContainsAudioData)
            {
                AudioContentLicense license = null;
                var matchingLicenses = Data.Licenses.Where(x => x.Content == Data.Audio.Get()).ToList();
                if (matchingLicenses.Count > 0)
                {
                    license = matchingLicenses[0];
                }
                else
                {
                    Debug.LogError("OnInstallButtonClick(), no license available");
                }
                _penInstallRequestHandler.OnInstallAudioInput(license, InstallRequester.ProductDetailOverlay);
            }
            else
            {
                // Looks up the product again in the catalog by Data.Id instead of using
                // Data.Product.
                var product = CatalogManager.Instance.Accessor.GetProduct(Data.Id);
                _penInstallRequestHandler.OnInstallProductInput(product, InstallRequester.ProductDetailOverlay);
            }
        }
        
        public void OnFallbackScroll(PointerEventData data)
        {
            _descriptionScrollRect.OnScroll(data);
        }

        /// <summary>
        /// Both animator sources ignore their argument and return the first Image found on the
        /// visualization object or its active children.
        /// </summary>
        public RectTransform GetProductAnimatorSource(Product product)
        {
            return _productVisualizationRect.gameObject.GetComponentInChildren<Image>().transform as RectTransform;
        }

        public RectTransform GetLicenseAnimatorSource(AudioContentLicense license)
        {
            return _productVisualizationRect.gameObject.GetComponentInChildren<Image>().transform as RectTransform;
        }

        /// <summary>
        /// Null when the base data is not a ProductDetailOverlayData.
        /// </summary>
        public ProductDetailOverlayData Data => data as ProductDetailOverlayData;

        #region Interface

        public override ContentOverlayKind OverlayKind => ContentOverlayKind.ProductDetail;
        
        public Type ScrollingUIType => typeof(ContentOverlay);

        #endregion
    }
}
