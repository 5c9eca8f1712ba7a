/*
 * Shows the connected pen's state in the header: a connection bar, a disk-space bar with its text,
 * the pen model sprite, a full-disk warning icon, an animator trigger and an eject button. Every
 * refresh rereads TiptoiServices, so UpdatePen can be called whenever pen data changes. Wake must
 * run before anything else: it fetches the Animator, wires both buttons and wakes the gradient
 * images. Localize caches the texts and redraws. Ejecting sets UserWantsToEjectPen, shows a busy
 * popup and unmounts the drive; OnEjectPenComplete then hides the popup, shows the result and
 * clears the flag.
 */
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    public class PenStateRegion : UIElement {
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _penTitleTextMesh;
        [InjectedComponent(true)][SerializeField] private Image          _connectedPenImage;
        [InjectedComponent(true)][SerializeField] private Image          _fullWarningIcon;
        [InjectedComponent(true)][SerializeField] private ForwardingButton _button;
        [InjectedComponent(true)][SerializeField] private Button         _ejectPenButton;

        [Space]
        [Inline(true)][SerializeField] private ColorGradient _connectedFillGradient;
        [Inline(true)][SerializeField] private ColorGradient _connectedBackgroundGradient;
        
        [Inline(true)][SerializeField] private ColorGradient _warningFillGradient;
        [Inline(true)][SerializeField] private ColorGradient _warningBackgroundGradient;
        
        [Inline(true)][SerializeField] private ColorGradient _disconnectedSpaceGradient;
        [Inline(true)][SerializeField] private ColorGradient _disconnectedConnectionGradient;
        
        [Space]
        [InjectedComponent(true)][SerializeField] private GradientImage _connectionGradientImage;
        [InjectedComponent(true)][SerializeField] private GradientImage _diskSpaceFillGradientImage;
        [InjectedComponent(true)][SerializeField] private GradientImage _diskSpaceBackgroundGradientImage;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _connectionTextMesh;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _diskSpaceTextMesh;

        [Space]
        [InjectedAsset(true)][SerializeField] private Sprite _penGen1Sprite;
        [InjectedAsset(true)][SerializeField] private Sprite _penGen2Sprite;
        [InjectedAsset(true)][SerializeField] private Sprite _penGen3Sprite;
        [InjectedAsset(true)][SerializeField] private Sprite _penRev12Sprite;
        [InjectedAsset(true)][SerializeField] private Sprite _penWarningIcon;

        private const string DISCONNECTED_TRIGGER = "Disconnected";
        private const string CONNECTED_TRIGGER = "Connected";
        private const string INSTALLED_TRIGGER = "Installed";

        private bool _isInstalling;
        private bool _isUpdating;

        /// <summary>
        /// Taken from this GameObject in Wake rather than injected.
        /// </summary>
        private Animator _animator;

        /// <summary>
        /// Filled by Localize and read by the Display methods on each refresh, so redrawing does
        /// not look up strings again.
        /// </summary>
        private string _localizedTextDefaultPenTitle;
        private string _localizedTextConnected;
        private string _localizedTextDisconnected;
        private string _localizedTextDiskSpaceFormat;

        public void Wake() {
            _animator = gameObject.GetComponent<Animator>();
            _button.PointerClickCallback = OnButtonClick;
            _ejectPenButton.onClick.AddListener(OnEjectPenButtonClick);
            _connectionGradientImage.Wake();
            _diskSpaceFillGradientImage.Wake();
            _diskSpaceBackgroundGradientImage.Wake();
            // The connection bar and the space background are always drawn full; only the space
            // fill follows memory use.
            _connectionGradientImage.Fill = 1;
            _diskSpaceBackgroundGradientImage.Fill = 1;
        }

        public void Init() {

        }

        public void Localize() {
            _localizedTextDefaultPenTitle = Localizer.Get("header_penstate_default_pen_title");
            _localizedTextConnected = Localizer.Get("header_penstate_connected");
            _localizedTextDisconnected = Localizer.Get("header_penstate_disconnected");
            _localizedTextDiskSpaceFormat = Localizer.Get("header_penstate_free_space");
            
            _penTitleTextMesh.Text = _localizedTextDefaultPenTitle;

            // Redraws right away so the new texts appear without waiting for UpdatePen.
            UpdateDisplay();
        }

        public void UpdatePen() {
            UpdateDisplay();
        }

        private void UpdateDisplay() {
            // Each step reads the services on its own. DisplaySpaceBar and DisplayTiptoi both call
            // ShouldDisplayFullWarning, which fetches the memory info again.
            DisplayConnectedBar();
            DisplaySpaceBar();
            DisplayTiptoi();
            UpdateEjectButtonInteractability();
        }

        private void DisplayConnectedBar() {
            // The state Disconnected alone decides the disconnected look here, while the eject button and
            // sprite check CurrentPen instead, so the two can disagree for a moment.
            if (TiptoiServices.PenController.CurrentState == PenState.Disconnected) {
                _connectionGradientImage.ColorGradient = _disconnectedConnectionGradient;
                _connectionTextMesh.Text = _localizedTextDisconnected;
                return;
            }
            // When connected, the connection bar reuses the gradient of the space bar's
            // background.
            _connectionGradientImage.ColorGradient = _connectedBackgroundGradient;
            _connectionTextMesh.Text = _localizedTextConnected;
        }
        
        private void DisplaySpaceBar() {
            if (TiptoiServices.PenController.CurrentState == PenState.Disconnected) {
                _diskSpaceFillGradientImage.ColorGradient = _disconnectedSpaceGradient;
                _diskSpaceBackgroundGradientImage.ColorGradient = _disconnectedSpaceGradient;
                // The fill keeps its last value, but fill and background share one gradient here,
                // so the bar shows as a single color with no text.
                _diskSpaceTextMesh.Text = "";
                return;
            }

            // GetPenMemoryInfo can be passed null when the state is not Disconnected but no current pen
            // is present.
            PenMemoryInfo penMemoryInfo = PenController.GetPenMemoryInfo(TiptoiServices.CurrentPen.IsPresent ? TiptoiServices.CurrentPen.Get() : null);
            // Example: 3.6 GB used of 4.0 GB gives 0.9, so the fill covers 90% of the bar.
            float usedMemoryToTotalMemoryRatio = penMemoryInfo.UsedSpaceGb / penMemoryInfo.TotalSpaceGb;
            _diskSpaceFillGradientImage.Fill = usedMemoryToTotalMemoryRatio;
            _diskSpaceTextMesh.Text = string.Format(_localizedTextDiskSpaceFormat, penMemoryInfo.FreeSpaceStringGb);

            // The warning applies only above 0.9: 3.6 of 4.0 still uses the normal colors, while
            // 3.7 of 4.0 (0.925) switches to the warning gradients.
            if (ShouldDisplayFullWarning()) {
                _diskSpaceFillGradientImage.ColorGradient = _warningFillGradient;
                _diskSpaceBackgroundGradientImage.ColorGradient = _warningBackgroundGradient;
                return;
            }

            _diskSpaceFillGradientImage.ColorGradient = _connectedFillGradient;
            _diskSpaceBackgroundGradientImage.ColorGradient = _connectedBackgroundGradient;
        }
        
        private void DisplayTiptoi() {
            AssignPenSprite();
            _fullWarningIcon.gameObject.SetActive(ShouldDisplayFullWarning());
            // The sprite and the warning icon are updated even when no trigger can be set.
            if (!_animator.isActiveAndEnabled || _animator.runtimeAnimatorController == null) {
                return;
            }
            // Clearing every pending trigger first leaves only the one set next, so an earlier
            // trigger cannot fire after it.
            ResetAnimatorTriggers();
            // The trigger follows whether a pen is present, not the controller's state.
            _animator.SetTrigger(TiptoiServices.CurrentPen.IsPresent ? CONNECTED_TRIGGER : DISCONNECTED_TRIGGER);
        }

        private void UpdateEjectButtonInteractability() {
            bool isConnected = TiptoiServices.CurrentPen.IsPresent;
            // The eject button appears whenever a pen is present, but can be clicked only while
            // the install queue is empty and the state is Idle.
            bool isIdle = TiptoiServices.PenController.InstallQueueIsEmpty && TiptoiServices.PenController.CurrentState == PenState.Idle;
            _ejectPenButton.gameObject.SetActive(isConnected);
            _ejectPenButton.interactable = isIdle;
        }

        private void OnButtonClick(PointerEventData eventData) {
            MainUI.Instance.RequestShowScreen(ContentScreenKind.Pen);
        }

        private void OnEjectPenButtonClick() {
            // The flag stays set until OnEjectPenComplete clears it after either outcome.
            TiptoiServices.PenController.UserWantsToEjectPen = true;
            LocalizationManager localizationManager = LocalizationManager.Instance;
            BusyPopupData busyPopupData = new BusyPopupData(Localizer.Get("popup_eject_pen_busy_head"),
                                                            Localizer.Get("popup_eject_pen_busy_message"));
            MainUI.Instance.ShowPopup(busyPopupData);
            // The callback gets whether the unmount succeeded.
            TipToiBindings.UnmountTiptoiDrive(OnEjectPenComplete);
        }

        public void PlayInstallAnimation() {
            ResetAnimatorTriggers();
            // Resetting first leaves Installed as the only pending trigger.
            _animator.SetTrigger(INSTALLED_TRIGGER);
        }
        private void ResetAnimatorTriggers() {
            _animator.ResetTrigger(INSTALLED_TRIGGER);
            _animator.ResetTrigger(CONNECTED_TRIGGER);
            _animator.ResetTrigger(DISCONNECTED_TRIGGER);
        }

        private void OnEjectPenComplete(bool success) {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            if (success) {
                if (MainUI.Instance.IsContentScreenActive(ContentScreenKind.Pen) ||
                    MainUI.Instance.IsContentScreenActive(ContentScreenKind.Audio)) {
                    // Only when the Pen or Audio screen is showing does the view move to the
                    // Download screen, passing empty screen data.
                    MainUI.Instance.RequestShowScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
                }

                // The completion popup honors a persisted preference; the failure popup below is
                // shown every time.
                if (PersistenceManager.Instance.ShowEjectPenPopup) {
                    MainUI.Instance.ShowPopup(new OneButtonTogglePopupData(
                                                  Localizer.Get("popup_eject_pen_complete_head"),
                                                  Localizer.Get("popup_eject_pen_complete_message"),
                                                  new PopupButtonData(Localizer.Get("popup_eject_pen_complete_button"),
                                                                  () => {}),
                                                  new PopupToggleButtonData(Localizer.Get("popup_eject_pen_complete_toggle"),
                                                                         toggled => {
                                                                             // A checked toggle stores false, so the completion
                                                                             // popup is not shown again.
                                                                             PersistenceManager.Instance.ShowEjectPenPopup = !toggled;
                                                                         })));
                }
            }
            else {
                MainUI.Instance.ShowPopup(new OneButtonPopupData(
                                              Localizer.Get("popup_eject_pen_error_head"),
                                              Localizer.Get("popup_eject_pen_error_message"),
                                              new PopupButtonData(Localizer.Get("popup_eject_pen_error_button"),
                                                              () => {})));
            }

            TiptoiServices.PenController.UserWantsToEjectPen = false;
        }

        private void AssignPenSprite() {
            // With no current pen the sprite is cleared rather than left on the previous model.
            Pen pen = TiptoiServices.CurrentPen.GetOrElse(null);
            if (pen == null) {
                _connectedPenImage.sprite = null;
                return;
            }
            _connectedPenImage.sprite = GetSpriteFor(pen.Generation);
        }

        /// <summary>
        /// Several revisions share a sprite: for example, REV11 gets the second-generation sprite,
        /// and any value without a case falls back to the first-generation sprite.
        /// </summary>
        private Sprite GetSpriteFor(Generation generation) {
            switch (generation) {
                case Generation.REV1:
                case Generation.REV2:
                case Generation.REV3: return _penGen1Sprite;

                case Generation.REV4:
                case Generation.REV5:
                case Generation.REV6:
                case Generation.REV11: return _penGen2Sprite;

                case Generation.REV7:
                case Generation.REV8:
                case Generation.REV9:
                case Generation.REV10: return _penGen3Sprite;

                case Generation.REV12: return _penRev12Sprite;
                default:
                    return _penGen1Sprite;
            }
        }

        /// <summary>
        /// Returns false when no pen is present, so a missing pen never shows the warning.
        /// </summary>
        private static bool ShouldDisplayFullWarning() {
            if (!TiptoiServices.CurrentPen.IsPresent) {
                return false;
            }

            PenMemoryInfo penMemoryInfo = PenController.GetPenMemoryInfo(TiptoiServices.CurrentPen.Get());
            float usedMemoryToTotalMemoryRatio = penMemoryInfo.UsedSpaceGb / penMemoryInfo.TotalSpaceGb;
            return usedMemoryToTotalMemoryRatio > 0.9F;
        }
    }
}
