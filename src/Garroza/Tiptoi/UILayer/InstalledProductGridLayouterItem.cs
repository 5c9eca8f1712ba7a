/*
 * Tile for one product or audio license on the pen screen. Feed supplies an
 * InstalledProductGridLayouterItemData, and UpdateDisplay picks the audio or product layout, sets
 * buttons, texts and name, then shows or hides hover elements based on the latest pointer and the
 * license situation. Hover state runs through Animator triggers; when the animator cannot take a
 * trigger, the trigger is cached and OnEnable replays its instant variant. Button clicks pass the
 * item to callbacks given in Wake. PlayDeleteAnimation blocks pointer enter and exit handling
 * until the next Feed.
 */
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    public class InstalledProductGridLayouterItem : GridLayouterItem, IPointerEnterHandler, IPointerExitHandler
    {
        public InstalledProductGridLayouterItemData Data { get { return data as InstalledProductGridLayouterItemData; } }

        [InjectedComponent]
        [SerializeField]
        private GameObject _hoverElements;
        [InjectedComponent]
        [SerializeField]
        private GameObject _disabledLicenseElements;
        [InjectedComponent]
        [SerializeField]
        private GameObject _productNameElements;
        [InjectedComponent]
        [SerializeField]
        private RectTransform _deleteEffectsTransform;

        [Space]
        [InjectedComponent]
        [SerializeField]
        private ProductImage _productImage;
        [InjectedComponent]
        [SerializeField]
        private Button _deleteButton;
        [InjectedComponent]
        [SerializeField]
        private Button _installButton;
        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _deleteButtonTextMesh;
        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _installButtonTextMesh;
        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _licenseSituationTextMesh;
        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _productNameTextMesh;

        [Space]
        [InjectedComponent]
        [SerializeField]
        private Animator _animator;
        [InjectedComponent]
        [SerializeField]
        private CanvasGroup _hoverElementsGroup;

        [Space]
        [Inline]
        [SerializeField]
        private int _productNameCharacterLimit;

        [InjectedAsset]
        [SerializeField]
        private AnimationClip _deleteAnimationClip;

        #region Public Members
        public bool ResemblesAudioProduct { get { return Data.ResemblesAudioProduct; } }
		public override Dimensions Dimensions
		{
			set
			{
                RectTransform.sizeDelta = value.ToVector2();

                // Scale is relative to the original width, rounded to two digits. For example,
                // width 120 against an original 200 gives 0.6, which is applied to the delete
                // effects, while the name font keeps at least 0.8 of its original size.
                float scaleFactor = MathematicsUtils.RoundToDigits((value.width / _originalDimensions.width), 2);
                _deleteEffectsTransform.localScale = new Vector3(scaleFactor, scaleFactor, 1);

                _productNameTextMesh.FontSize = _originalProductNameFontSize * Mathf.Max(scaleFactor, .8f);
			}
		}
        #endregion

        #region Private Members
        /// <summary>
        /// Values formatted into LICENSE_DISABLED_TEXT_ICON_FORMAT to build an inline sprite tag
        /// for the license texts.
        /// </summary>
        private const string TEXT_ICON_SIZE = "18";
        private const string TEXT_ICON_ASSET_NAME = "TTMTextSprites";
        private const string WARNING_TEXT_ICON_SPRITE_INDEX = "0";
        private const string CHECKMARK_TEXT_ICON_SPRITE_INDEX = "1";
        private const string LICENSE_DISABLED_TEXT_ICON_FORMAT = "<size={0}><sprite=\"{1}\" index={2}></size>";

        /// <summary>
        /// Animator trigger names; the Instantly variants are used when animate is false.
        /// </summary>
        private const string ANIMATION_TRIGGER_NORMAL = "Normal";
        private const string ANIMATION_TRIGGER_HOVER = "Hover";
        private const string ANIMATION_TRIGGER_DELETE = "Delete";
        private const string ANIMATION_TRIGGER_NORMAL_INSTANTLY = "NormalInstantly";
        private const string ANIMATION_TRIGGER_HOVER_INSTANTLY = "HoverInstantly";

		private Action<InstalledProductGridLayouterItem> _onDeleteInputCallback;
        private Action<InstalledProductGridLayouterItem> _onInstallInputCallback;
        private Dimensions _originalDimensions;
        private float _originalProductNameFontSize;
        /// <summary>
        /// Holds a trigger that could not be set while the animator was inactive; it is empty once
        /// a trigger has been passed to the animator.
        /// </summary>
        private string _cachedAnimationTrigger;
        private Coroutine _waitForDeleteAnimationCompletionCoroutine;
        /// <summary>
        /// Set by PlayDeleteAnimation and cleared in Feed; while set, pointer enter and exit are
        /// ignored.
        /// </summary>
        private bool _deleteAnimationIsPlaying;

        public void Wake(Action<InstalledProductGridLayouterItem> onDeleteFromPenInputCallback, Action<InstalledProductGridLayouterItem> onDeleteFromPCInputCallback, Action<InstalledProductGridLayouterItem> onInstallPenInputCallback, Dimensions originalDimensions)
        {
            _onDeleteInputCallback = onDeleteFromPenInputCallback;
            _onInstallInputCallback = onInstallPenInputCallback;

            _installButton.onClick.AddListener(OnInstallButtonClick);
            _deleteButton.onClick.AddListener(OnDeleteButtonClick);

            _originalDimensions = originalDimensions;
            // Base font size for the Dimensions setter, read before any resize scales it.
            _originalProductNameFontSize = _productNameTextMesh.FontSize;

            // Starts in the normal state without animation.
            HideHoverElements(false);
        }

        public void Localize()
        {
            _installButtonTextMesh.Text = LocalizationManager.Instance.Get("pen_screen_install_item_button_text");
        }

        public override void Feed(GridLayouterItemData cData)
        {
            // Clears the delete lock before base.Feed, so a reused item reacts to the pointer
            // again.
            _deleteAnimationIsPlaying = false;
            base.Feed(cData);
        }

        protected override void UpdateDisplay()
        {
            // Without data, the tile is cleared and only its hover state is updated.
            if(Data == null)
            {
                DisplayDefault();
                return;
            }

            _productImage.Image = Data.Picture;

            if(Data.ResemblesAudioProduct)
            {
                DisplayAudioLayout();
            }
            else
            {
                DisplayProductLayout();
            }

            // Hover elements show only when the tile is active, under the latest pointer, and
            // allowed by the license situation; otherwise they are hidden. Both cases run without
            // animation.
            if (gameObject.activeSelf && IsBeingHoveredOn && IsAllowedToShowHoverElements)
            {
                ShowHoverElements(false);
            }
            else
            {
                HideHoverElements(false);
            }
        }

        private void DisplayDefault()
        {
            _productImage.ClearPicture();

            _disabledLicenseElements.SetActive(false);

            if (gameObject.activeSelf && IsBeingHoveredOn && IsAllowedToShowHoverElements)
            {
                ShowHoverElements(false);
            }
            else
            {
                HideHoverElements(false);
            }
        }

        private void DisplayProductLayout()
        {
            // Install is offered only for products that are on the PC but not on the pen; the
            // delete text then says PC instead of pen.
            bool showInstallButton = Data.LocationInfo.IsOnPc && !Data.LocationInfo.IsOnPen;

            _installButton.gameObject.SetActive(showInstallButton);
            _deleteButton.gameObject.SetActive(true);
            _deleteButton.interactable = true;
            _deleteButtonTextMesh.Color = TiptoiStyleManager.FontColorRed;

            _disabledLicenseElements.SetActive(false);
            _productNameElements.SetActive(true);

            _deleteButtonTextMesh.Text = LocalizationManager.Instance.Get(showInstallButton ? "pen_screen_delete_from_pc_item_button_text" : "pen_screen_delete_from_pen_item_button_text");
            SetProductName(Data.Product.Get().Name);
        }

        private void DisplayAudioLayout()
        {
            AudioLicenseSituation situation = Data.LicenseSituation.Get();

            // For audio, Installable shows install and Installed shows delete; other situations
            // show neither button.
            _installButton.gameObject.SetActive(situation == AudioLicenseSituation.Installable);
            _deleteButton.gameObject.SetActive(situation == AudioLicenseSituation.Installed);

            // Delete is disabled while the pen install queue has entries, and its text turns grey
            // to match.
            _deleteButton.interactable = TiptoiServices.PenController.InstallQueueIsEmpty;

            bool showPcText = Data.LocationInfo.IsOnPc && !Data.LocationInfo.IsOnPen;
            _deleteButtonTextMesh.Text = LocalizationManager.Instance.Get(showPcText ? "pen_screen_delete_from_pc_item_button_text" : "pen_screen_delete_from_pen_item_button_text");
            _deleteButtonTextMesh.Color = _deleteButton.interactable ? TiptoiStyleManager.FontColorRed : TiptoiStyleManager.FontColorGrey;

            // License text replaces the product name whenever hover elements are not allowed, for
            // example for AlreadyInstalled, BlockedByOtherPen or a license whose content is in the
            // install queue.
            _disabledLicenseElements.SetActive(!IsAllowedToShowHoverElements);
            _productNameElements.SetActive(!_disabledLicenseElements.activeSelf);

            if (_disabledLicenseElements.activeSelf)
            {
                _licenseSituationTextMesh.Text = GetDisabledLicenseText();
            }

            if (_productNameElements.activeSelf && Data.License.IsPresent)
            {
                SetProductName(Data.License.Get().Content.Name);
            }
        }

        private void SetProductName(string productName)
        {
            productName = TiptoiStyleManager.GetProductNameWithoutTiptoi(productName);
            // The limit scales with width. For example, width 150 against an original 200 with a
            // limit of 20 gives 15, so an 18 character name becomes its first 12 characters plus
            // "...".
            int productNameMaxLength = (int)((Width / _originalDimensions.width) * _productNameCharacterLimit);

            if (productName.Length > productNameMaxLength)
            {
                _productNameTextMesh.Text = productName.Substring(0, productNameMaxLength - 3) + "...";
            }
            else
            {
                _productNameTextMesh.Text = productName;
            }
        }

        public override void OnUnused()
        {
            base.OnUnused();
            // Pointer exit on return to the pool hides hover elements, unless a delete animation
            // is playing.
            OnPointerExit(TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData());
        }

        private void OnEnable()
        {
            // Replays a trigger cached while the animator was inactive, always as an instant
            // change; a cached hover is applied only if it is still allowed.
            if (!string.IsNullOrEmpty(_cachedAnimationTrigger))
            {
                if (_cachedAnimationTrigger == ANIMATION_TRIGGER_NORMAL || _cachedAnimationTrigger == ANIMATION_TRIGGER_NORMAL_INSTANTLY)
                {
                    HideHoverElements(false);
                }
                else if (_cachedAnimationTrigger == ANIMATION_TRIGGER_HOVER || _cachedAnimationTrigger == ANIMATION_TRIGGER_HOVER_INSTANTLY)
                {
                    if (IsAllowedToShowHoverElements)
                    {
                        ShowHoverElements(false);
                    }
                }
            }
        }

        private string GetDisabledLicenseText()
        {
            // Only audio items have a license situation; other items log a warning and get null.
            if (!Data.ResemblesAudioProduct)
            {
                Debug.LogWarning("GetDisabledLicenseText(), is no audio");
                return null;
            }

            string iconWarn = "";

            // InInstallQueue yields plain text. AlreadyInstalled and BlockedByOtherPen insert a
            // sprite tag, built with their own index, into the localized format. Any other
            // situation gives null.
            switch (Data.LicenseSituation.Get())
            {
                case AudioLicenseSituation.InInstallQueue:
                    return LocalizationManager.Instance.Get("product_detail_overlay_already_in_queue_button");
                case AudioLicenseSituation.AlreadyInstalled:
                    iconWarn = string.Format(LICENSE_DISABLED_TEXT_ICON_FORMAT, TEXT_ICON_SIZE, TEXT_ICON_ASSET_NAME, CHECKMARK_TEXT_ICON_SPRITE_INDEX);
                    return string.Format(LocalizationManager.Instance.Get("pen_screen_license_content_already_installed"), iconWarn);
                case AudioLicenseSituation.BlockedByOtherPen:
                    iconWarn = string.Format(LICENSE_DISABLED_TEXT_ICON_FORMAT, TEXT_ICON_SIZE, TEXT_ICON_ASSET_NAME, WARNING_TEXT_ICON_SPRITE_INDEX);
                    return string.Format(LocalizationManager.Instance.Get("pen_screen_license_already_in_use"), iconWarn);
            }

            return null;
        }

        public void OnPointerEnter(PointerEventData data)
        {
            // Hover changes are suppressed while the delete animation runs.
            if (_deleteAnimationIsPlaying)
                return;

            if (Data != null && IsAllowedToShowHoverElements)
            {
                ShowHoverElements(true);
            }
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (_deleteAnimationIsPlaying)
                return;

            HideHoverElements(true);
        }

        /// <summary>
        /// Re-applies hover state without animation whenever it is allowed; it never hides the
        /// elements.
        /// </summary>
        public void OnPointerStay()
        {
            if (Data != null && IsAllowedToShowHoverElements)
            {
                ShowHoverElements(false);
            }
        }

        private void OnDeleteButtonClick()
        {
            _onDeleteInputCallback(this);
        }

        private void OnInstallButtonClick()
        {
            _onInstallInputCallback(this);
        }
         
        private void ShowHoverElements(bool animate)
        {
            string trigger = animate ? ANIMATION_TRIGGER_HOVER : ANIMATION_TRIGGER_HOVER_INSTANTLY;

            // The opposing triggers are reset so a pending Normal trigger cannot fire after Hover.
            // If the animator is inactive or has no controller, the trigger is cached for OnEnable
            // instead.
            if (_animator.isActiveAndEnabled && _animator.runtimeAnimatorController != null)
            {
                _animator.ResetTrigger(ANIMATION_TRIGGER_NORMAL);
                _animator.ResetTrigger(ANIMATION_TRIGGER_NORMAL_INSTANTLY);
                _cachedAnimationTrigger = trigger;
                _animator.SetTrigger(trigger);
                _cachedAnimationTrigger = "";
            }
            else
            {
                _cachedAnimationTrigger = trigger;
            }
        }

        private void HideHoverElements(bool animate)
        {
            // Mirrors ShowHoverElements with the Normal triggers.
            string trigger = animate ? ANIMATION_TRIGGER_NORMAL : ANIMATION_TRIGGER_NORMAL_INSTANTLY;

            if (_animator.isActiveAndEnabled && _animator.runtimeAnimatorController != null)
            {
                _animator.ResetTrigger(ANIMATION_TRIGGER_HOVER);
                _animator.ResetTrigger(ANIMATION_TRIGGER_HOVER_INSTANTLY);
                _cachedAnimationTrigger = trigger;
                _animator.SetTrigger(trigger);
                _cachedAnimationTrigger = "";
            }
            else
            {
                _cachedAnimationTrigger = trigger;
            }
        }

         public void PlayDeleteAnimation()
        {
            // Fires the Delete trigger and locks hover handling until Feed clears the flag.
            _animator.SetTrigger(ANIMATION_TRIGGER_DELETE);
            _deleteAnimationIsPlaying = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null data gives false, and products are always allowed. Audio is allowed unless
        /// AlreadyInstalled, BlockedByOtherPen, or its content is already in the pen's install
        /// queue.
        /// </summary>
        private bool IsAllowedToShowHoverElements
        {
            get
            {
                if (Data == null)
                    return false;

                if (!Data.ResemblesAudioProduct)
                    return true;

                AudioLicenseSituation situation = Data.LicenseSituation.Get();
                return situation != AudioLicenseSituation.AlreadyInstalled && situation != AudioLicenseSituation.BlockedByOtherPen && !IsBeingInstalled;
            }
        }

        private bool IsBeingHoveredOn
        {
            get
            {
                // True when this object is among those hovered in the latest pointer event data.
                return TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData().hovered.Contains(gameObject);
            }
        }

        private bool IsBeingInstalled
        {
            get
            {
                // The queue lookup uses the license content for audio items and the product
                // otherwise.
                return Data == null
                    ? false
                    : Data.ResemblesAudioProduct
                        ? TiptoiServices.PenController.InstallQueueContains(Data.License.Get().Content)
                        : TiptoiServices.PenController.InstallQueueContains(Data.Product.Get());
            }
        }
        #endregion
    }
}
