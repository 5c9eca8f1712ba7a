/*
 * Startup phase that settles tracking consent. If the user has not answered before, a popup
 * records the answer. The confirm button enables tracking and the decline button disables it, and
 * either one completes the phase. On later launches the stored setting is applied without asking.
 */
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
public class BootupTrackingPhase : AppBootupPhase {
  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.Tracking;

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();

    if (!PersistenceManager.Instance.UserAlreadyConfirmedOrDeclinedTrackingPopup) {
      ShowTrackingPopup();
      return;
    }

    TryEnableTracking();
  }

  void ShowTrackingPopup() {
    var localizer = LocalizationManager.Instance;
    MainUI.Instance.ShowPopup(new TrackingPopupData(
      localizer.Get("popup_tracking_headline"),
      localizer.Get("popup_tracking_message"),
      new PopupButtonData(localizer.Get("popup_tracking_confirm_button"), () => {
        PersistenceManager.Instance.UserAlreadyConfirmedOrDeclinedTrackingPopup = true;
        TrackingManager.EnableTracking();
        IsComplete = true;
      }),
      new PopupButtonData(localizer.Get("popup_tracking_decline_button"), () => {
        PersistenceManager.Instance.UserAlreadyConfirmedOrDeclinedTrackingPopup = true;
        TrackingManager.DisableTracking();
        IsComplete = true;
      }))
    );
  }

  /// <summary>
  /// When the stored setting is off, DisableTracking is not called; the phase simply completes.
  /// </summary>
  void TryEnableTracking() {
    if (PersistenceManager.Instance.TrackingIsEnabled)
      TrackingManager.EnableTracking();
    
    IsComplete = true;
  }
}
}
