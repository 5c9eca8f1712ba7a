/*
 * Decides which install control a product detail view shows: an install-product button, an
 * install-audio button, or a disabled status region that explains why installing is not offered.
 * Wake stores the click callback and hooks it to both buttons. Localize sets the default labels.
 * UpdateDisplay then reads Data together with the current pen, its install queue and the item's
 * location to switch the three controls on or off, and it picks the status sprite, color and text.
 * Data has to be assigned before UpdateDisplay or UserHasFreeLicense runs, because both read it
 * directly.
 */
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductDetailInstallButton : UIElement
    {
        public enum Kind
        {
            None,
            Product,
            AudioProduct
        }

        [InjectedComponent(true)]
        [SerializeField]
        Button _installProductButton;

        [InjectedComponent(true)]
        [SerializeField]
        Button _installAudioButton;

        [InjectedComponent(true)]
        [SerializeField]
        Image _notInteractableStateImage;

        [InjectedComponent(true)]
        [SerializeField]
        GameObject _notInteractableStateRegion;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _installProductButtonTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _installAudioButtonTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _notInteractableStateTextMesh;

        [Space]
        [InjectedAsset(true)]
        [SerializeField]
        Sprite _alreadyInstalledSprite;

        [InjectedAsset(true)]
        [SerializeField]
        Sprite _alreadyDownloadedSprite;

        [InjectedAsset(true)]
        [SerializeField]
        Sprite _alreadyInQueueSprite;

        [Inline(true)]
        [SerializeField]
        Color _alreadyInstalledTextColor;

        [Inline(true)]
        [SerializeField]
        Color _alreadyDownloadedTextColor;

        [Inline(true)]
        [SerializeField]
        Color _alreadyInQueueTextColor;

        /// <summary>
        /// Stored by Wake and called by either install button, so both buttons run the same action.
        /// </summary>
        OnButtonClick _onInstallClickCallback;


        /// <summary>
        /// Call once per instance. Each call adds another listener, so calling it twice would run
        /// the callback twice per click.
        /// </summary>
        public void Wake(OnButtonClick onInstallClickCallback)
        {
            _onInstallClickCallback = onInstallClickCallback;

            _installProductButton.onClick.AddListener(OnInstallButtonClicked);
            _installAudioButton.onClick.AddListener(OnInstallButtonClicked);
        }

        public void Localize()
        {
            _installProductButtonTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_install_file_button");
            _installAudioButtonTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_install_audio_button");
            // Default status label. UpdateDisplay replaces it with the queue, installed or
            // downloaded text whenever the status region is shown.
            _notInteractableStateTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_already_installed_button");
        }

        public void UpdateDisplay()
        {
            var containedInInstallQueue = false;
            // First way to be installable: a pen is connected and the item is not already on it.
            var currentPenIsPresentAndCurrentLocationIsNotPen =
                TiptoiServices.CurrentPen.IsPresent && !Data.LocationInfo.IsOnPen;
            // Second way: no pen is connected, the item is not on the PC, and the item is not
            // audio content.
            var noPenPresentAndNothingIsOnPc = !TiptoiServices.CurrentPen.IsPresent && !Data.LocationInfo.IsOnPc &&
                                               !Data.ContainsAudioData;

            // Audio content is looked up in the queue by its audio item and all other content by
            // its product item.
            if (Data.ContainsAudioData)
            {
                containedInInstallQueue = TiptoiServices.PenController.InstallQueueContains(Data.Audio.Get());
            }
            else
            {
                containedInInstallQueue = TiptoiServices.PenController.InstallQueueContains(Data.Product.Get());
            }

            var isInstallable = currentPenIsPresentAndCurrentLocationIsNotPen || noPenPresentAndNothingIsOnPc;
            // An item that is already queued is never offered again, even when it is otherwise
            // installable.
            var isInstallableInteractable = isInstallable && !containedInInstallQueue;

            // The audio button also needs a free license, and the product button is hidden for
            // audio content. Both need game files. For example, with a pen connected, the audio
            // item not on it, not queued and freely licensed, only the audio button shows.
            _installAudioButton.gameObject.SetActive(isInstallableInteractable && UserHasFreeLicense && Data.HasGameFiles);
            _installProductButton.gameObject.SetActive(isInstallableInteractable && !Data.ContainsAudioData && Data.HasGameFiles);

            // Without game files all three controls stay hidden, so IsVisible becomes false.
            _notInteractableStateRegion.SetActive(!isInstallableInteractable && Data.HasGameFiles);

            if (isInstallableInteractable)
            {
                return;
            }

            // The queue state takes priority over location: an item that is queued and also on the
            // pen shows the in-queue look.
            if (containedInInstallQueue)
            {
                _notInteractableStateImage.sprite = _alreadyInQueueSprite;
                _notInteractableStateTextMesh.Color = _alreadyInQueueTextColor;
                _notInteractableStateTextMesh.Text =
                    LocalizationManager.Instance.Get("product_detail_overlay_already_in_queue_button");
            }
            else if (Data.LocationInfo.IsOnPen)
            {
                _notInteractableStateImage.sprite = _alreadyInstalledSprite;
                _notInteractableStateTextMesh.Color = _alreadyInstalledTextColor;
                _notInteractableStateTextMesh.Text =
                    LocalizationManager.Instance.Get("product_detail_overlay_already_installed_button");
            }
            else
            {
                _notInteractableStateImage.sprite = _alreadyDownloadedSprite;
                _notInteractableStateTextMesh.Color = _alreadyDownloadedTextColor;
                _notInteractableStateTextMesh.Text =
                    LocalizationManager.Instance.Get("product_detail_overlay_already_downloaded_button");
            }
        }

        void OnInstallButtonClicked()
        {
            _onInstallClickCallback();
        }

        public ProductDetailOverlayData Data { get; set; }

        /// <summary>
        /// Reflects the visibility set by the last UpdateDisplay call.
        /// </summary>
        public bool IsVisible => _installAudioButton.gameObject.activeSelf ||
                                 _installProductButton.gameObject.activeSelf ||
                                 _notInteractableStateRegion.activeSelf;

        /// <summary>
        /// A license counts as free when it is for this content and has no pen serial number or an
        /// empty one. At least one such license is enough.
        /// </summary>
        public bool UserHasFreeLicense => Data.Licenses.Where(x => x.Content.Id == Data.Id && (x.PenSerialNumber.IsPresent ? x.PenSerialNumber.Get() == string.Empty : true)).Count() > 0;
    }
}
