/*
 * Renders one tile of a marketing grid, either as a product (shortened title, detail picture,
 * download sub-button with a state icon) or as a plain link image, chosen by the
 * MarketingGridItemData it holds. Wake stores the base size and click callbacks and wires the
 * pointer events of both forwarding buttons; Data must be set before UpdateAppearance runs. Each
 * pointer event except clicks feeds RecalculateAnimation, which raycasts to find the topmost
 * button, fires one animator trigger and shows or hides the sub-button. MarketingGridItemData
 * parses the tile's target URI into a WebViewMessage and looks up a product when the message
 * action is PRODUCT.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.ExtensionMethods;
using System.Linq;

namespace Garroza.Tiptoi.UILayer
{
	public class MarketingGridItem : UIElement
	{
        /// <summary>
        /// Product shows title, picture and sub-button; Link shows only the marketing tile image.
        /// </summary>
        public enum Appearance
        {
            Link,
            Product
        }

        [InjectedComponent]
		[SerializeField] private ProductImage _productImage;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _textMesh;
        [InjectedComponent]
        [SerializeField] private ForwardingButton _mainButton;
        [InjectedComponent]
        [SerializeField] private ForwardingButton _subButton;
        [InjectedComponent]
        [SerializeField] private Image _productStateIcon;
        [InjectedComponent]
        [SerializeField] private Image[] _subButtonGraphics;
        [InjectedComponent]
        [SerializeField] private GameObject _textRegion;
        [InjectedComponent]
        [SerializeField] private GameObject _subRegion;

        [InjectedAsset]
        [Space]
        [SerializeField] private Sprite _alreadyInstalledIcon;
        [InjectedAsset]
        [SerializeField] private Sprite _alreadyDownloadedIcon;
        [InjectedAsset]
        [SerializeField] private Sprite _alreadyInQueueIcon;

        /// <summary>
        /// Title length allowed at the original width; AppearAsProduct scales it by the current
        /// width ratio.
        /// </summary>
        [Inline]
        [Space]
        [SerializeField] private int _textCharacterLimit;

        // Animator and animation trigger attributes
        private const string ANIMATOR_ICON_ENABLED_BOOL = "IconEnabled";
        private const string ANIMATOR_NORMAL_TRIGGER = "Normal";
        private const string ANIMATOR_MAIN_HOVER_TRIGGER = "MainHover";
        private const string ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER = "InstantMainHover";
        private const string ANIMATOR_MAIN_PRESS_TRIGGER = "MainPress";
        private const string ANIMATOR_SUB_HOVER_TRIGGER = "SubHover";
        private const string ANIMATOR_SUB_PRESS_TRIGGER = "SubPress";

        /// <summary>
        /// Lower bound for font scaling: items narrower than 80% of the original width keep 80% of
        /// the original font size.
        /// </summary>
        private const float MIN_TEXT_SIZE_FACTOR = 0.8f;

        private Animator _animator;
        /// <summary>
        /// Remembers the last trigger fired, so a move between the two buttons can choose the
        /// instant hover transition.
        /// </summary>
        private string _lastAnimatorTrigger;

        /// <summary>
        /// Base size from Wake; width ratios against it scale both the font size and the title
        /// character limit.
        /// </summary>
        private Dimensions _originalDimensions;
        private float _originalTextSize;

        private Action<MarketingGridItem> _onMainButtonClick;
        private Action<MarketingGridItem> _onSubButtonClick;
        
		public MarketingGridItemData Data { get; set; }
        /// <summary>
        /// True only when there is a product with game files that is not yet on the current target
        /// (the pen if one is connected, otherwise the PC) and is not queued for install.
        /// </summary>
        private bool HasProductAndDownloadIsPermitted
        {
            get
            {
                if (Data == null)
                {
                    return false;
                }

                if (!Data.Product.IsPresent)
                {
                    return false;
                }

                Product product = Data.Product.Get();
                bool hasGamePayload = product.HasGameFiles;

                // Exactly one of these two can be true, depending on whether a pen is connected.
                bool downloadIsAllowedForPen = TiptoiServices.CurrentPen.IsPresent && (product.GetLocationInfo().IsOnPen == false);
                bool downloadIsAllowedForPC = !TiptoiServices.CurrentPen.IsPresent && (product.GetLocationInfo().IsOnPc == false);
                bool productIsAlreadyInInstallQueue = TiptoiServices.PenController.InstallQueueContains(product);

                return (downloadIsAllowedForPen || downloadIsAllowedForPC) && !productIsAlreadyInInstallQueue && hasGamePayload;
            }
        }
		
		/// <summary>
		/// Write-only: the sub-button is shown only when a download is permitted and value is true,
		/// while interactable follows value alone.
		/// </summary>
		private bool SubButtonIsActive
        {
            set
            {
                _subButton.gameObject.SetActive(HasProductAndDownloadIsPermitted && value);
                _subButton.interactable = value;
            }
        }

        /// <summary>
        /// Resizes the rect and scales the font by the width ratio; with original width 200 and
        /// font 20, Width 100 gives 20 * max(0.5, 0.8) = 16 and Width 300 gives 30.
        /// </summary>
        public override Dimensions Dimensions
        {
            set
            {
                RectTransform.sizeDelta = value.ToVector2();
                _textMesh.FontSize = _originalTextSize * Mathf.Max(Width / _originalDimensions.width, MIN_TEXT_SIZE_FACTOR);
            }
        }

		#region Wake and Initialization
		/// <summary>
		/// Must run before any other member: it captures the prefab font size as the base for
		/// scaling, fetches the Animator and wires both buttons.
		/// </summary>
		public void Wake(Dimensions originalDimensions, Action<MarketingGridItem> onMainButtonClick, Action<MarketingGridItem> onSubButtonClick)
        {
            _originalDimensions = originalDimensions;
            _onMainButtonClick = onMainButtonClick;
            _onSubButtonClick = onSubButtonClick;

            // Read here, before any resize, so the base is the unscaled font size.
            _originalTextSize = _textMesh.FontSize;
            _textMesh.Color = TiptoiStyleManager.FontColorGrey;
			
			_animator = gameObject.GetComponent<Animator>();

            InitializeButtons();
        }

        private void InitializeButtons()
        {
            _mainButton.PointerDownCallback = OnMainButtonDown;
            _mainButton.PointerUpCallback = OnMainButtonUp;
            _mainButton.PointerEnterCallback = OnMainButtonEnter;
            _mainButton.PointerExitCallback = OnMainButtonExit;
            _mainButton.PointerClickCallback = OnMainButtonClick;
            _subButton.PointerExitCallback = OnSubButtonExit;
            _subButton.PointerEnterCallback = OnSubButtonEnter;
            _subButton.PointerUpCallback = OnSubButtonUp;
            _subButton.PointerDownCallback = OnSubButtonDown;
            _subButton.PointerClickCallback = OnSubButtonClick;

            // The sub-button starts hidden until a hover activates it.
            SubButtonIsActive = false;
        }
		#endregion
		
        public void UpdateAppearance()
        {
            // No default branch; the enum has exactly these two values.
            switch (Data.Appearance)
            {
                case Appearance.Product:
                    AppearAsProduct();
                    break;
                case Appearance.Link:
                    AppearAsLink();
                    break;
            }
        }

        /// <summary>
        /// Falls back to the link appearance when Data.Product is empty.
        /// </summary>
        private void AppearAsProduct()
        {
            if (!Data.Product.IsPresent)
            {
                AppearAsLink();
                return;
            }
            string titleText = TiptoiStyleManager.GetProductNameWithoutTiptoi(Data.Product.Get().Name);
            // The limit scales with width: limit 20 at width ratio 0.5 gives 10, so a 15-character
            // title becomes its first 7 characters plus "..." for 10 in total. The cast truncates
            // toward zero.
            int characterLimit = (int)((Width / _originalDimensions.width) * _textCharacterLimit);
            if (titleText.Length > characterLimit)
            {
                _textMesh.Text = titleText.Substring(0, characterLimit - 3) + "...";
            }
            else
            {
                _textMesh.Text = titleText;
            }
            // First picture tagged DETAIL, or null when there is none, in which case ProductImage
            // keeps its placeholder shown.
            _productImage.Image = Data.Product.Get().GetPicturesWithTag(Tag.DETAIL).FirstOrDefault();
            _subRegion.SetActive(true);
            _textRegion.SetActive(true);
            UpdateSubButton();
        }

        private void AppearAsLink()
        {
            // Hides the title and sub-button regions and shows the tile's own marketing image
            // instead.
            _subRegion.SetActive(false);
            _textRegion.SetActive(false);
            _productImage.Image = Data.MarketingTile;
        }

        /// <summary>
        /// Hides the sub-button, shows its graphics only for products with game files, sets the
        /// animator icon flag, re-runs the animation with no pointer data, then picks the state
        /// icon.
        /// </summary>
        private void UpdateSubButton()
        {
            if (!Data.Product.IsPresent)
            {
                Debug.LogWarning("UpdateSubButton() called, although item has no product.");
                return;
            }

            Product product = Data.Product.Get();
            bool hasGamePayload = product.HasGameFiles;
            bool productIsAlreadyInInstallQueue = TiptoiServices.PenController.InstallQueueContains(product);

            SubButtonIsActive = false;

            foreach (Image subButtonGraphic in _subButtonGraphics)
            {
                subButtonGraphic.gameObject.SetActive(hasGamePayload);
            }

            // Holds the download-permitted result; when true the method returns before choosing a
            // state icon, and the animator icon flag is set only when it is false and game files
            // exist.
            bool productIsAlreadyInstalled = HasProductAndDownloadIsPermitted;
            if (_animator.isActiveAndEnabled && _animator.runtimeAnimatorController != null)
            {
                _animator.SetBool(ANIMATOR_ICON_ENABLED_BOOL, !productIsAlreadyInstalled && hasGamePayload);
            }
            // Called without event data, so neither button counts as hovered: the Normal trigger
            // fires and the sub-button is hidden.
            RecalculateAnimation();

            if (productIsAlreadyInstalled)
            {
                return;
            }

            // Icon priority: queued wins over on-pen, and any other case shows the downloaded
            // icon.
            if (productIsAlreadyInInstallQueue)
            {
                _productStateIcon.sprite = _alreadyInQueueIcon;
            }
            else if (product.GetLocationInfo().IsOnPen)
            {
                _productStateIcon.sprite = _alreadyInstalledIcon;
            }
            else
            {
                _productStateIcon.sprite = _alreadyDownloadedIcon;
            }
        }

        #region UX Behaviour
        /// <summary>
        /// Down, up, enter and exit on either button all just recompute the animation; which button
        /// is affected is decided by the raycast inside RecalculateAnimation, not by which handler
        /// ran.
        /// </summary>
        private void OnMainButtonDown(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.Down);
        }

        private void OnMainButtonUp(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.Up);
        }

        private void OnMainButtonEnter(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.None);
        }

        private void OnMainButtonExit(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.None);
        }

        private void OnMainButtonClick(PointerEventData eventData)
        {
            // Clicks go to the callback from Wake with this item, so the owner can read its Data.
            _onMainButtonClick(this);
        }

        private void OnSubButtonUp(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.Up);
        }

        private void OnSubButtonDown(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.Down);
        }

        private void OnSubButtonEnter(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.None);
        }

        private void OnSubButtonExit(PointerEventData eventData)
        {
            RecalculateAnimation(eventData, PointerClickData.None);
        }

        private void OnSubButtonClick(PointerEventData eventData)
        {
            _onSubButtonClick(this);
        }

        /// <summary>
        /// Does nothing unless the animator is active and has a controller. Resets all triggers,
        /// then fires exactly one, picked from the topmost raycast hit and the left mouse state:
        /// the main button gives MainPress or MainHover, the sub-button SubPress or SubHover,
        /// anything else Normal.
        /// </summary>
        private void RecalculateAnimation(PointerEventData eventData = null, PointerClickData clickData = PointerClickData.None)
		{
			if (!_animator.isActiveAndEnabled || (_animator.runtimeAnimatorController == null))
			{
				return;
			}

			ResetAnimationTriggers();
            string currentTrigger = "";

            bool mainButtonIsHovered = false;
            bool subButtonIsHovered = false;
            // Polls the left mouse button directly instead of reading press state from the event.
            bool mouseButtonIsPressed = Input.GetMouseButton(0);

            if (eventData != null)
            {
                // Only the first, topmost raycast hit counts, so a child graphic lying above a
                // button makes neither button count as hovered.
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData, results);
                mainButtonIsHovered = (results.Count > 0) && (results[0].gameObject == _mainButton.gameObject);
                subButtonIsHovered = (results.Count > 0) && (results[0].gameObject == _subButton.gameObject);
            }

			if (mainButtonIsHovered)
			{
                if ( _lastAnimatorTrigger == ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER
                     || _lastAnimatorTrigger == ANIMATOR_SUB_HOVER_TRIGGER
                     || _lastAnimatorTrigger == ANIMATOR_SUB_PRESS_TRIGGER)
                {
                    // prevent stutter animations on transitions between mainbutton and subbutton
                    currentTrigger = ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER;
                }
                else
                {
                    currentTrigger = mouseButtonIsPressed ? ANIMATOR_MAIN_PRESS_TRIGGER : ANIMATOR_MAIN_HOVER_TRIGGER;
                }

				// Hovering either button shows the sub-button, provided a download is permitted.
				SubButtonIsActive = true;
			}
			else if (subButtonIsHovered)
			{
				currentTrigger = mouseButtonIsPressed ? ANIMATOR_SUB_PRESS_TRIGGER : ANIMATOR_SUB_HOVER_TRIGGER;
				SubButtonIsActive = true;
			}
			else
			{
				currentTrigger = ANIMATOR_NORMAL_TRIGGER;
                SubButtonIsActive = false;
			}
			
            _animator.SetTrigger(currentTrigger);
            _lastAnimatorTrigger = currentTrigger;
        }
		
		/// <summary>
		/// Clears every trigger so one set earlier but not yet consumed cannot fire after the new
		/// one.
		/// </summary>
		private void ResetAnimationTriggers()
        {
            if (!_animator.isActiveAndEnabled)
            {
                return;
            }

            _animator.ResetTrigger(ANIMATOR_NORMAL_TRIGGER);
            _animator.ResetTrigger(ANIMATOR_MAIN_HOVER_TRIGGER);
            _animator.ResetTrigger(ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER);
            _animator.ResetTrigger(ANIMATOR_MAIN_PRESS_TRIGGER);
            _animator.ResetTrigger(ANIMATOR_SUB_HOVER_TRIGGER);
            _animator.ResetTrigger(ANIMATOR_SUB_PRESS_TRIGGER);
		}
        #endregion
    }


    /// <summary>
    /// Immutable view of one marketing tile, built only through FromMarketingTile, which derives
    /// the message, optional product and appearance.
    /// </summary>
    public class MarketingGridItemData
    {
        private MarketingGridItemData(MarketingTile tile, WebViewMessage message, Optional<Product> product, MarketingGridItem.Appearance appearance)
        {
            MarketingTile = tile;
            Message = message;
            Product = product;
            Appearance = appearance;
        }

        public static MarketingGridItemData FromMarketingTile(MarketingTile tile)
        {
            // The catch rethrows, so a malformed target reaches the caller as the original
            // exception.
            WebViewMessage message;
            try
            {
                message = WebViewMessage.FromUri(new Uri(tile.Target));
            }
            catch
            {
                throw;
            }

            if (message.Action == WebViewMessage.MessageAction.PRODUCT)
            {
                // An unknown id yields null and an empty product, yet the Product appearance is
                // kept; AppearAsProduct then falls back to showing the item as a link.
                Product product = GetEditorTestableProduct(message.Parameter["id"]);
                return new MarketingGridItemData(  tile, 
                                                    message, 
                                                    product == null ? Optional<Product>.Empty() : Optional<Product>.Of(product), 
                                                    MarketingGridItem.Appearance.Product);
            }
            else
            {
                return new MarketingGridItemData(  tile, 
                                                message, 
                                                Optional<Product>.Empty(), 
                                                MarketingGridItem.Appearance.Link);
            }
        }


        #region helper methods
        /// <summary>
        /// Outside play mode it returns null, so tile data can be built without touching the
        /// catalog.
        /// </summary>
        private static Product GetEditorTestableProduct(string id)
        {
            if (Application.isPlaying)
            {
                return CatalogManager.Instance.Accessor.GetProduct(id);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Properties
        public MarketingTile MarketingTile { get; private set; }
        public WebViewMessage Message { get; private set; }
        public Optional<Product> Product { get; private set; }
        public MarketingGridItem.Appearance Appearance { get; private set; }
        /// <summary>
        /// The tile type decides where the click target opens; at most one of these three is true
        /// because each compares against a different value.
        /// </summary>
        public bool OpenInManager { get { return MarketingTile.Type == MarketingTile.TileType.TTMANAGER;  } }
        public bool OpenInWebView { get { return MarketingTile.Type == MarketingTile.TileType.INTERNAL;  } }
        public bool OpenInBrowser { get { return MarketingTile.Type == MarketingTile.TileType.EXTERNAL;  } }
        #endregion

    }
}
