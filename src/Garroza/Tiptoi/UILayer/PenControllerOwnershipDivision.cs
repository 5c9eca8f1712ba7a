/*
 * Runs the pen ownership check as a small state machine driven by asynchronous callbacks from the
 * pen service. StartOwnershipChecks shows a busy popup, creates a fresh OwnershipCheckSummary and
 * asks the service for the registration status. The reply decides whether the pen is registered,
 * taken over, offered to the user in a dialogue, or already owned. Each branch fills one summary
 * flag and ends in OnOwnershipChecksComplete, which hands a copy of the summary to the account
 * licenses validator and returns to State.None. Wake must be called first, because the service and
 * error handler are read through the stored PenController.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.ExtensionMethods;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;


namespace Garroza.Tiptoi.UILayer
{
	public class PenControllerOwnershipDivision : MonoBehaviour 
	{
        enum State
        {
            None,

            WaitForRegistrationStatusResponse,
            WaitForTakeOwnershipUserInput,
            WaitForRegisterPenComplete,
            WaitForTakeOwnershipComplete,
        }


        /// <summary>
        /// Tracks which callback the division is waiting for. Only
        /// OnCheckRegistrationStatusComplete checks it, and there a mismatch logs a warning but
        /// processing continues.
        /// </summary>
        [SerializeField][Inline(false)] State _currentState;
        private PenController _penController;
        /// <summary>
        /// Empty between checks. It is present from StartOwnershipChecks until completion or error
        /// handling clears it, and the completion callbacks call Get on it without checking.
        /// </summary>
        private Optional<OwnershipCheckSummary> _currentSummary;

        bool IsInStartup { get { return _penController.IsInStartup; } }
        IPenService BusinessLayer { get { return _penController.PenService; } }
        IPenControllerAuthority AppController { get { return _penController.PenControllerAuthority; } }
        PenErrorHandler ErrorHandler { get { return _penController.PenErrorHandler; } }
        PenControllerStartupDivision StartupDivision { get { return _penController.StartupDivision; } }



        public void Wake(PenController penController)
        {
            _penController = penController;
        }




        public void StartOwnershipChecks()
        {
            var localization = LocalizationManager.Instance;
            MainUI.Instance.ShowPopup(new BusyPopupData(localization.Get("popup_check_pen_ownership_head"), localization.Get("popup_check_pen_ownership_message")));
            _currentSummary = Optional<OwnershipCheckSummary>.Of(new OwnershipCheckSummary());
            CheckUserAndPen();
        }


        /// <summary>
        /// Hides the busy popup and passes a copy of the summary to the validator, then empties the
        /// field so that a second completion call only logs a warning. The state is reset to None
        /// either way.
        /// </summary>
        void OnOwnershipChecksComplete()
        {
            if (_currentSummary.IsPresent)
            {
                MainUI.Instance.HidePopup(PopupKind.Busy);

                var copiedSummary = new OwnershipCheckSummary(_currentSummary.Get());
                TiptoiServices.UserController.AccountLicensesValidator.OnPenOwnershipCheckComplete(copiedSummary);
                _currentSummary = Optional<OwnershipCheckSummary>.Empty();
            }
            else
            {
                Debug.LogWarning("OnOwnershipChecksComplete(), no intention was found.");
            }
            _currentState = State.None;
        }


        void CheckUserAndPen()
        {
            // Without both a current user and a current pen there is nothing to check, so the
            // check ends at once with every summary flag empty, which IsRegisteredToCurrentUser
            // reads as false.
            if (TiptoiServices.CurrentUser.IsPresent && TiptoiServices.CurrentPen.IsPresent)
            {
                CheckRegistrationStatus();
                _currentState = State.WaitForRegistrationStatusResponse;
            }
            else
            {
                OnOwnershipChecksComplete();
            }
        }



        

        public void OnCheckRegistrationStatusComplete(PenRegistrationStatus status)
        {
            if (_currentState != State.WaitForRegistrationStatusResponse)
            {
                Debug.LogWarning($"Called OnCheckRegistrationStatusComplete in currentState={_currentState}");
            }

            // Only SELF counts as registered to this user; every other status stores false here,
            // and later steps may set one of the other flags.
            _currentSummary.Get().WasRegisteredToCurrentUser = Optional<bool>.Of(status == PenRegistrationStatus.SELF);

            // UNREGISTERED and FREE are acted on without asking, FOREIGN first asks the user
            // through a dialogue, and SELF completes the check straight away.
            switch (status)
            {
                case PenRegistrationStatus.UNREGISTERED:
                    RegisterPen();
                    break;

                case PenRegistrationStatus.FREE:
                    TakePenOwnership();
                    break;

                case PenRegistrationStatus.FOREIGN:
                    ShowTakeOwnershipDialogue();
                    break;

                case PenRegistrationStatus.SELF:
                    OnOwnershipChecksComplete();
                    break;
            }
        }

        public void OnOwnerShipErrorHandled()
        {
            // Because the summary is cleared first, the completion step below skips the popup and
            // validator hand-off, logs its warning and only resets the state. The validator is
            // informed through OnErrorHandled instead.
            _currentSummary = Optional<OwnershipCheckSummary>.Empty();
            TiptoiServices.UserController.AccountLicensesValidator.OnErrorHandled();
            OnOwnershipChecksComplete();
        }

        public void OnRegisterPenComplete(PenRegistration penRegistration)
        {
			// With UserDidRegister set to true, the summary reports the pen as registered to the
			// current user.
			_currentSummary.Get().UserDidRegister = Optional<bool>.Of(true);
            MainUI.Instance.HidePopup(PopupKind.Busy);
            OnOwnershipChecksComplete();
        }

        void OnTakeOwnershipComplete(PenRegistration penRegistration)
        {
			_currentSummary.Get().UserTookOwnership = Optional<bool>.Of(true);
            MainUI.Instance.HidePopup(PopupKind.Busy);
            OnOwnershipChecksComplete();
        }




		void CheckRegistrationStatus()
		{
			// Success goes to OnCheckRegistrationStatusComplete and failure to the error handler.
			// CheckUserAndPen sets the waiting state after this call returns.
			BusinessLayer.CheckRegistrationStatus(OnCheckRegistrationStatusComplete, ErrorHandler.OnCheckRegistrationStatusError);
		}




		public void RegisterPen()
		{
            _currentState = State.WaitForRegisterPenComplete;
			BusinessLayer.Register(OnRegisterPenComplete, ErrorHandler.OnRegisterPenError);
		}


        public void ShowTakeOwnershipDialogue()
        {
            // The busy popup from StartOwnershipChecks is hidden so the question can be shown; if
            // the user accepts, TakePenOwnership shows a new busy popup.
            MainUI.Instance.HidePopup(PopupKind.Busy);
            _currentState = State.WaitForTakeOwnershipUserInput;

            var localization = LocalizationManager.Instance;
            // When the pen holds audio products, their DETAIL-tagged pictures are gathered into
            // one list and shown with the question. Otherwise a plain two-button popup asks the
            // same thing, and both popups use the same accept and decline handlers.
            if (TiptoiServices.CurrentPen.Get().InstalledAudioProducts.Count > 0)
            {
                List<Picture> pictures = new List<Picture>();
                TiptoiServices.CurrentPen.Get().InstalledAudioProducts.ForEach(audio => pictures.AddRange(audio.GetPicturesWithTag(Tag.DETAIL)));
                MainUI.Instance.ShowPopup(new PictureListPopupData(
                    localization.Get("popup_pen_take_ownership_audio_head"), 
                    localization.Get("popup_pen_take_ownership_audio_message"), 
                    new PopupButtonData(localization.Get("popup_pen_take_ownership_audio_button_yes"), OnTakeOwnershipAcceptInput), 
                    new PopupButtonData(localization.Get("popup_pen_take_ownership_audio_button_no"), OnTakeOwnershipDeclineInput),
                    pictures
                ));
            }
            else
            {
                MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                    localization.Get("popup_pen_take_ownership_no_audio_head"), 
                    localization.Get("popup_pen_take_ownership_no_audio_message"), 
                    new PopupButtonData(localization.Get("popup_pen_take_ownership_no_audio_button_yes"), OnTakeOwnershipAcceptInput), 
                    new PopupButtonData(localization.Get("popup_pen_take_ownership_no_audio_button_no"), OnTakeOwnershipDeclineInput)
                ));
            }
        }


        void OnTakeOwnershipAcceptInput()
        {
            TakePenOwnership();
        }


        /// <summary>
        /// Declining ends the check with only WasRegisteredToCurrentUser set, to false, so the
        /// summary reports the pen as not registered to the current user.
        /// </summary>
        void OnTakeOwnershipDeclineInput()
        {
            OnOwnershipChecksComplete();
        }


        /// <summary>
        /// Reached directly for a FREE pen, or after the user accepts for a FOREIGN one. On success
        /// OnTakeOwnershipComplete sets UserTookOwnership, so the pen then counts as registered to
        /// the current user.
        /// </summary>
        public void TakePenOwnership()
        {
            _currentState = State.WaitForTakeOwnershipComplete;
            var localization = LocalizationManager.Instance;
            MainUI.Instance.ShowPopup(new BusyPopupData(localization.Get("popup_pen_taking_ownership_head"), localization.Get("popup_pen_taking_ownership_message")));
			BusinessLayer.TakeOwnership(OnTakeOwnershipComplete, ErrorHandler.OnTakePenOwnershipError);
        }


	}
}
