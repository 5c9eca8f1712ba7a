/*
 * Startup phase that decides whether the pen's firmware needs an update. It then updates at once,
 * asks the user first, or completes straight away. Through Wake the sequence supplies two
 * delegates: one reports whether an update is needed, the other starts the update. The phase
 * completes itself only when no update is needed or the user declines. After an update starts,
 * IsComplete has to be set from outside. Progress and success notices arrive through the two
 * public On methods, which only change popups.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;


namespace Garroza.Tiptoi.UILayer
{

   public class PenCheckFirmwarePhase : PenStartupPhase
   {

      /// <summary>
      /// Both delegates are invoked without a null check, so Wake with delegates must run before
      /// the phase begins.
      /// </summary>
      private Func<bool> _getFirmwareNeedsUpdate;
      private Action _updateFirmware;
      
      
      // MARK: Management and Execution

      public void Wake(Action onCompleteCallback, Func<bool> getFirmwareNeedsUpdate, Action updateFirmware)
      {
         Wake(onCompleteCallback);

         this._getFirmwareNeedsUpdate = getFirmwareNeedsUpdate;
         this._updateFirmware = updateFirmware;
         
         ResetPhase();
      }

      protected override void OnPhaseBegin()
      {
         base.OnPhaseBegin();
         
         // Runs in the base coroutine's first step, so the decision is made while ExecutePhase is
         // still on the stack.
         CheckFirmware();
      }
      
      private void CheckFirmware()
      {
         if (_getFirmwareNeedsUpdate.Invoke())
         {
            // The stored auto-update preference skips the question; otherwise the dialogue
            // decides.
            if (PersistenceManager.Instance.AutoUpdateFirmware)
            {
               UpdateFirmware();
            }
            else
            {
               ShowUpdateFirmwareDialogue();
            }
         }
         else
         {
            // No update needed: the base coroutine sees this on its next poll and reports to the
            // sequence.
            IsComplete = true;
         }
      }
      
      
      // MARK: Firmware Update Management
      
      private void UpdateFirmware()
      {
         // Any busy popup is replaced by the progress popup, which OnFirmwareUpdateProgress then
         // fills.
         if (MainUI.Instance.PopupIsShown(PopupKind.Busy))
         {
            MainUI.Instance.HidePopup(PopupKind.Busy);
         }

         var texts = LocalizationManager.Instance;

         MainUI.Instance.ShowPopup(new ProgressPopupData(
            texts.Get("popup_pen_firmware_is_updating_head"),
            texts.Get("popup_pen_firmware_is_updating_message")));

         // Starting the update does not complete the phase; polling continues until IsComplete is
         // set elsewhere.
         _updateFirmware.Invoke();
      }
      
      public void OnFirmwareUpdateProgress(float progress)
      {
         // The progress value is passed to the popup unchanged.
         MainUI.Instance.SetProgressPopupProgress(progress);
      }

      public void OnFirmwareUpdateSuccess(Firmware firmware)
      {
         // Swaps the progress popup for a confirmation popup. The firmware argument is unused, and
         // the phase is not marked complete here.
         MainUI.Instance.HidePopup(PopupKind.Progress);

         var texts = LocalizationManager.Instance;
         MainUI.Instance.ShowPopup(new PopupData(
            texts.Get("popup_pen_firmware_update_is_complete_head"),
            texts.Get("popup_pen_firmware_update_is_complete_message")));
      }
      
      private void ShowUpdateFirmwareDialogue()
      {
         if (MainUI.Instance.PopupIsShown(PopupKind.Busy))
         {
            MainUI.Instance.HidePopup(PopupKind.Busy);
         }

         // Both a busy popup and a leftover progress popup are closed before the two-button
         // question is shown.
         if (MainUI.Instance.PopupIsShown(PopupKind.Progress))
         {
            MainUI.Instance.HidePopup(PopupKind.Progress);
         }
         
         var texts = LocalizationManager.Instance;
         var popupData = new TwoButtonPopupData(
            texts.Get("popup_pen_update_firmware_head"),
            texts.Get("popup_pen_update_firmware_message"),
            new PopupButtonData(texts.Get("popup_pen_update_firmware_button_yes"), OnFirmwareDialogueAccept),
            new PopupButtonData(texts.Get("popup_pen_update_firmware_button_no"), OnFirmwareDialogueDecline));
         MainUI.Instance.ShowPopup(popupData);
      }
      
      private void OnFirmwareDialogueAccept()
      {
         UpdateFirmware();
      }

      /// <summary>
      /// Declining ends the phase without updating, and the sequence moves on.
      /// </summary>
      private void OnFirmwareDialogueDecline()
      {
         IsComplete = true;
      }
      
      
      // MARK: Dynamic Properties
      
      public override PenStartupPhaseKind Kind => PenStartupPhaseKind.CheckFirmware;
      
   }
   
}
