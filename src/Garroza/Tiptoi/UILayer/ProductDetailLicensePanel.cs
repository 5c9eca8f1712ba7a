using UnityEngine;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using System.Linq;
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductDetailLicensePanel : UIElement
    {
        [InjectedComponent]
        [SerializeField]
        private RectTransform _licensePanelRect;

        [InjectedComponent]
        [SerializeField]
        private RectTransform _ownsLicenseRect;

        [InjectedComponent]
        [SerializeField]
        private RectTransform _ownsLicenseImageRect;

        [InjectedComponent]
        [SerializeField]
        private RectTransform _licensesUsedRect;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _ownsLicenseTextMesh;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _licensesUsedTextMesh;

        private const float SPACING = 5f;

        private const string WARNING_TEXT_ICON_SIZE = "14";
        private const string WARNING_TEXT_ICON_ASSET_NAME = "TTMTextSprites";
        private const string WARNING_TEXT_ICON_SPRITE_INDEX = "0";
        private const string ALL_LICENSES_IN_USE_WARNING_FORMAT = "<size={0}><sprite=\"{1}\" index={2}></size> ";

        public void Localize()
        {
            _ownsLicenseTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_owns_license");
        }

        public void UpdateDisplay(ProductDetailOverlayData data)
        {
            // first we need to check if there are any license at all for the current data
            if (data.ContainsAudioData && this.ContainsProductLicense(data))
            {
                // Only licences for the product being shown count; data.Licenses can hold licences
                // for other content too.
                List<Garroza.Tiptoi.BusinessLayer.AudioContentLicense> containedLicenses = data.Licenses.Where(x => x.Content.Id == data.Id).ToList();
                // A licence counts as used once it is bound to a pen serial number. With 3
                // licences, 2 of them bound, the text reads 2 of 3.
                int alreadyUsedLicenses = containedLicenses.Where(x => x.PenSerialNumber.IsPresent).Count();
                string text = string.Empty;

                // check if the product is already installed and if there are unused licenses left we show how many licenses are still available
                Garroza.Tiptoi.BusinessLayer.AudioProduct currentAudioProduct = CatalogManager.Instance.Accessor.GetAudio(data.Id);
                // When the product is already on the current pen, the count is shown whenever more
                // than one licence exists, even if every one is used.
                if (TiptoiServices.CurrentPen.IsPresent && TiptoiServices.CurrentPen.Get().InstalledAudioProducts.Contains(currentAudioProduct))
                {
                    if (containedLicenses.Count > 1)
                    {
                        text = string.Format(LocalizationManager.Instance.Get("product_detail_overlay_unused_license_available"), alreadyUsedLicenses, containedLicenses.Count);
                    }
                }
                // otherwise we check if there are multiple licenses available and if free licenses are left
                else
                {
                    // A single unused licence shows no text, since the panel alone already says
                    // the user owns the product.
                    if (containedLicenses.Count > 1 && containedLicenses.Count > alreadyUsedLicenses)
                    {
                        text = string.Format(LocalizationManager.Instance.Get("product_detail_overlay_unused_license_available"), alreadyUsedLicenses, containedLicenses.Count);
                    }
                    // or if all the licenses are uses we show a warning to the users
                    else if (containedLicenses.Count > 0 && containedLicenses.Count == alreadyUsedLicenses)
                    {
                        // Builds the TextMesh Pro rich-text prefix for the warning: sprite 0 of
                        // the TTMTextSprites asset at size 14, followed by a space. The localized
                        // format takes it as {0}, used as {1} and total as {2}.
                        string warningText = string.Format(ALL_LICENSES_IN_USE_WARNING_FORMAT, WARNING_TEXT_ICON_SIZE, WARNING_TEXT_ICON_ASSET_NAME, WARNING_TEXT_ICON_SPRITE_INDEX);
                        text = string.Format(LocalizationManager.Instance.Get("product_detail_overlay_all_licenses_in_use"), warningText, alreadyUsedLicenses, containedLicenses.Count);
                    }
                }
                // set the text and update the layout accordingly
                _licensesUsedTextMesh.Text = text;
            }

            // Runs on every path so the panel is hidden or resized even when no text was set. The
            // text mesh then keeps whatever it held from the previous product.
            UpdateLayout(data);
        }

        /// <summary>
        /// Safe to call with null data, which collapses the panel to zero height and hides it.
        /// </summary>
        public void UpdateLayout(ProductDetailOverlayData data)
        {
            // according to the data we are displaying show or hide our license information
            if (data != null && data.ContainsAudioData && data.Licenses.Count > 0)
            {
                // update the layout and then the verticalPanel
                _licensesUsedRect.sizeDelta = _licensesUsedRect.sizeDelta.CloneAndSetY(_licensesUsedTextMesh.PreferredHeight);
                // The owns-licence row sits 5 units below the licences-used text. For example, a
                // 20-unit-high text puts the row at y = 25. This literal 5 matches SPACING, so
                // change both together.
                _ownsLicenseRect.anchoredPosition = _ownsLicenseRect.anchoredPosition.CloneAndSetY(_licensesUsedRect.sizeDelta.y + 5);
                // The panel height reaches down to the row's position plus half of the row and
                // half of its icon. With y = 25, a row 30 high and an icon 16 high, that gives 25
                // + 15 + 8 = 48.
                _licensePanelRect.sizeDelta = _licensePanelRect.sizeDelta.CloneAndSetY(_ownsLicenseRect.anchoredPosition.y + (_ownsLicenseRect.rect.height / 2) + (_ownsLicenseImageRect.rect.height / 2));

                // also before we show the panel we need to check if there are any licenses availabe
                _licensePanelRect.gameObject.SetActive(ContainsProductLicense(data));
            }
            else
            {
                _licensePanelRect.gameObject.SetActive(false);
                // Zero height keeps a hidden panel from taking up space in the surrounding layout.
                _licensePanelRect.sizeDelta = _licensePanelRect.sizeDelta.CloneAndSetY(0);
            }
        }

        private bool ContainsProductLicense(ProductDetailOverlayData data)
        {
            return data != null && data.ContainsAudioData && data.Licenses.Count(x => x.Content.Id == data.Id) > 0;
        }
    }
}
