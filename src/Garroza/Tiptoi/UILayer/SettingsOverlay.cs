/*
 * Shows toggles for automatic firmware updates, automatic product updates, local product install
 * and tracking, plus a language switcher. UpdateDisplay reads the toggle states from
 * PersistenceManager. Each click writes the matching setting back, except tracking, which goes
 * through TrackingManager. Wake must run first to wire the toggles. Localize fills the labels and
 * then moves the language switcher to the right of its label. While shown, window resizes
 * recompute the content's vertical offset.
 */
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using System;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class SettingsOverlay : ContentOverlay
    {
        [InjectedComponent]
        [SerializeField] private RectTransform _content;

        [Space]
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _headlineTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _updatesLabelTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _dataUsageLabelTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _languageSwitchLabelTextMesh;

        [Space]
        [InjectedComponent]
        [SerializeField] private ToggleButton _automaticFirmwareUpdatesToggle;
        [InjectedComponent]
        [SerializeField] private ToggleButton _automaticProductUpdatesToggle;
        [InjectedComponent]
        [SerializeField] private ToggleButton _automaticProductInstallToggle;
        [InjectedComponent]
        [SerializeField] private ToggleButton _trackingEnabledToggle;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _automaticFirmwareUpdatesToggleTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _automaticProductUpdatesToggleTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _automaticProductInstallToggleTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _trackingEnabledToggleTextMesh;

        [Space]
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _languageSwitchDescriptionTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _languageSwitcherLabelTextMesh;
        [InjectedComponent]
        [SerializeField] private LanguageSwitcher _languageSwitcher;
        /// <summary>
        /// Horizontal gap between the end of the language label's text and the switcher.
        /// </summary>
        [Inline]
        [SerializeField] private float _langaugeSwitcherLabelDistance;

        private Action<ContentOverlayKind> _onClose;

        public void Wake(Action<ContentOverlayKind> onClose)
        {
            base.Wake();

            _onClose = onClose;

            // All four toggles share one handler, which tells them apart by reference.
            _automaticFirmwareUpdatesToggle.ToggleCallback = OnToggleButtonClick;
            _automaticProductUpdatesToggle.ToggleCallback = OnToggleButtonClick;
            _automaticProductInstallToggle.ToggleCallback = OnToggleButtonClick;
            _trackingEnabledToggle.ToggleCallback = OnToggleButtonClick;
            _languageSwitcher.Wake();
            // First layout at wake time, using the sizes available then.
            UpdateLayout();
        }

        public override void Localize()
        {
            _headlineTextMesh.Text = Localizer.Get("settings_overlay_head");
            _updatesLabelTextMesh.Text = Localizer.Get("settings_overlay_updates_label");
            _dataUsageLabelTextMesh.Text = Localizer.Get("settings_overlay_data_usage_label");
            _languageSwitchLabelTextMesh.Text = Localizer.Get("settings_overlay_language_label");
            _automaticFirmwareUpdatesToggleTextMesh.Text = Localizer.Get("settings_overlay_automatic_firmwarve_update_toggle");
            _automaticProductUpdatesToggleTextMesh.Text = Localizer.Get("settings_overlay_automatic_product_update_toggle");
            _automaticProductInstallToggleTextMesh.Text = Localizer.Get("settings_overlay_automatic_product_install_toggle");
            _trackingEnabledToggleTextMesh.Text = Localizer.Get("settings_overlay_tracking_enabled_toggle");
            // Appends the analytics client ID after a space. The line above reassigns the text
            // first, so repeated Localize calls don't pile up IDs.
            _trackingEnabledToggleTextMesh.Text += " " + Plugins.GoogleAnalyticsV4.GoogleAnalyticsPatch.GetClientID();

            _languageSwitchDescriptionTextMesh.Text = Localizer.Get("settings_overlay_language_description");
            _languageSwitcherLabelTextMesh.Text = Localizer.Get("settings_overlay_language_dropdown_label");
            _languageSwitcher.SetLanguage(LocalizationManager.Instance.PreferredLanguage);


            // Update the position after the text meshes have been changed...
            _languageSwitcherLabelTextMesh.ForceMeshUpdate();
            // A label 180 wide with a distance of 20 puts the switcher at x 200; y is kept.
            _languageSwitcher.AnchoredPosition =
                new Vector2(_languageSwitcherLabelTextMesh.PreferredWidth + _langaugeSwitcherLabelDistance,
                    _languageSwitcher.AnchoredPosition.y);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Paired with the unsubscription in OnHide, so resize handlers don't pile up or run
            // while hidden.
            UserInterfaceController.OnWindowResized += OnWindowResize;
        }

        protected override void OnHide()
        {
            base.OnHide();
            UserInterfaceController.OnWindowResized -= OnWindowResize;
        }

        /// <summary>
        /// The toggles mirror the persisted values each time the display is refreshed.
        /// </summary>
        public override void UpdateDisplay()
        {
            _automaticFirmwareUpdatesToggle.SetToggle(PersistenceManager.Instance.AutoUpdateFirmware);
            _automaticProductUpdatesToggle.SetToggle(PersistenceManager.Instance.AutoUpdateProducts);
            _automaticProductInstallToggle.SetToggle(PersistenceManager.Instance.AutoInstallLocalProducts);
            _trackingEnabledToggle.SetToggle(PersistenceManager.Instance.TrackingIsEnabled);
            UpdateLayout();
        }

        private void OnWindowResize()
        {
            UpdateLayout();
        }

        /// <summary>
        /// Places the content's top 15% of the spare height down, and at least 20 down. Window 1000
        /// with content 600 gives -60. Content taller than the window gives 0 spare height, so the
        /// offset is -20.
        /// </summary>
        private void UpdateLayout()
        {
            var windowHeight = GetComponent<RectTransform>().rect.height;
            var contentHeight = _content.rect.height;
            var verticalSpace = Mathf.Max(0, windowHeight - contentHeight);
            _content.anchoredPosition = _content.anchoredPosition.CloneAndSetY(Mathf.Min(-verticalSpace * 0.15f, -20f));
        }

        /// <summary>
        /// Any toggle other than the first three is treated as the tracking toggle.
        /// </summary>
        private void OnToggleButtonClick(ToggleButton toggleButton)
        {
            if (toggleButton == _automaticFirmwareUpdatesToggle)
            {
                PersistenceManager.Instance.AutoUpdateFirmware = toggleButton.IsToggled;
            }
            else if (toggleButton == _automaticProductUpdatesToggle)
            {
                PersistenceManager.Instance.AutoUpdateProducts = toggleButton.IsToggled;
            }
            else if (toggleButton == _automaticProductInstallToggle)
            {
                PersistenceManager.Instance.AutoInstallLocalProducts = toggleButton.IsToggled;
            }
            else
            {
                // Tracking is not written to PersistenceManager here but switched through
                // TrackingManager; UpdateDisplay later reads TrackingIsEnabled.
                ToggleTracking(toggleButton.IsToggled);
            }
        }

        private void ToggleTracking(bool enabled)
        {
            if (enabled)
            {
                TrackingManager.EnableTracking();
            }   
            else
            {
                TrackingManager.DisableTracking();
            }
        }

        /// <summary>
        /// Relies on Wake having stored the callback.
        /// </summary>
        protected override void OnCloseButtonClick()
        {
            _onClose.Invoke(OverlayKind);
        }

        public override ContentOverlayKind OverlayKind => ContentOverlayKind.Settings;

        public ILanguageSwitcher LanguageSwitcher => _languageSwitcher;
    }
}
