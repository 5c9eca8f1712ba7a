/*
 * Connects a pen controller to a PenStartupSequence. Wake adds the sequence component to the same
 * game object and registers this class as the tools the phases call back into. InitiateStartup
 * runs four phases in a fixed order: language, firmware, local product installation, wifi prompt.
 * Results from the pen controller arrive through the public On methods and are forwarded to the
 * sequence. A busy popup may appear as a phase starts. It is hidden when the sequence finishes,
 * and then the pen controller is told that startup is complete.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{

	public class PenControllerStartupDivision : UnityEngine.MonoBehaviour, IPenStartupSequenceTools
	{
		
		private PenController _penController;
		private PenStartupSequence _startupSequence;
		
		public void Wake(PenController penController)
		{
			_penController = penController;

			// Wake must run before any other member, since every method uses _startupSequence or
			// _penController.
			_startupSequence = gameObject.AddComponent<PenStartupSequence>().GetComponent<PenStartupSequence>();
			_startupSequence.Wake(this, OnExecutePhase, OnPhaseComplete, OnSequenceComplete);
		}

		public void InitiateStartup()
		{
			// DoStart logs an error and does nothing if a run is already active.
			_startupSequence.DoStart(DefaultSequence);
		}

		public void CancelStartup()
		{
			// Cancel must come before reset, because DoReset refuses to run while the sequence is
			// still marked running.
			_startupSequence.DoCancel();
			_startupSequence.DoReset();
			UpdateDisplaysOnReset();
		}

		public void ResetStartup()
		{
			_startupSequence.DoReset();
			UpdateDisplaysOnReset();
		}

		/// <summary>
		/// A new list is built on every access. This matters because DoReset clears the list it was
		/// given, and a fresh list leaves later starts unaffected.
		/// </summary>
		private List<PenStartupPhaseKind> DefaultSequence => new List<PenStartupPhaseKind>
		{
			PenStartupPhaseKind.CheckLanguage,
			PenStartupPhaseKind.CheckFirmware,
			PenStartupPhaseKind.InstallLocalProducts,
			PenStartupPhaseKind.ShowWifiPrompt
		};

		private void OnExecutePhase(PenStartupPhaseKind phaseKind)
		{
			bool showBusyPopup = ShowBusyPopupForPhase(phaseKind);
			// Uses the argument-less PopupIsShown, so the busy popup is added only when that check
			// reports no popup.
			bool busyPopupNotShow = !MainUI.Instance.PopupIsShown();

			if (showBusyPopup && busyPopupNotShow)
			{
				MainUI.Instance.ShowPopup(
					new BusyPopupData(
						LocalizationManager.Instance.Get("popup_checking_corrupted_files_head"),
						LocalizationManager.Instance.Get("popup_checking_corrupted_files_message")
					));
			}
		}

		/// <summary>
		/// Registered as the per-phase completion callback; it does nothing.
		/// </summary>
		private static void OnPhaseComplete(PenStartupPhaseKind phaseKind)
		{
			
		}

		private void OnSequenceComplete()
		{
			TryHideBusyPopup();
			
			_penController.OnPenStartupComplete();
		}
		
		
		// IPenStartupSequenceTools:
		
		public IPenInstallRequestHandler InstallRequestHandler => _penController;

		public void CheckPenLanguageOnStartup()
		{
			// Started by the language phase through the sequence. Completion returns later through
			// OnPenStartupLanguageCheckComplete.
			_penController.PenControllerAuthority.PerformPenStartupLanguageCheck();
		}

		public void CancelPenLanguageCheckOnStartup()
		{
			_penController.PenControllerAuthority.CancelPenStartupLanguageCheck();
		}
		
		public bool GetFirmwareNeedsUpdate()
		{
			return _penController.GetFirmwareNeedsUpdate();	
		}

		public void UpdateFirmware()
		{
			_penController.UpdateFirmware();	
		}
		
		public void OnPenStartupLanguageCheckComplete()
		{
			// The sequence ignores this unless the language phase is the one executing.
			_startupSequence.OnPenStartupLanguageCheckComplete();
		}
		
		public void OnUpdateFirmwareProgress(float progress)
		{
			_startupSequence.OnFirmwareUpdateProgress(progress);
		}

		public void OnUpdateFirmwareSuccess(Garroza.Tiptoi.BusinessLayer.Firmware firmware)
		{
			_startupSequence.OnFirmwareUpdateSuccess(firmware);
		}
		
		public void OnErrorHandlingCompleted()
		{
			// If the language phase is executing, the check restarts; any other executing phase is
			// marked complete.
			_startupSequence.OnPenErrorHandlingCompleted();
		}
		
		private void UpdateDisplaysOnReset()
		{
			_penController.NavigationBar.UpdatePenScreenAccess();
		}

		private bool ShowBusyPopupForPhase(PenStartupPhaseKind kind)
		{
			// Only the language and firmware phases ask for the busy popup, and only outside the
			// Bootup state. For example, CheckFirmware during Normal gives true, while
			// InstallLocalProducts always gives false.
			switch (kind)
			{
				case PenStartupPhaseKind.CheckLanguage:
					// suppress busy popup during app bootup sequence to prevent immediate popup overlap
					return AppController.Instance.CurrentState != AppState.Bootup;
				case PenStartupPhaseKind.CheckFirmware:
					// suppress busy popup during app bootup sequence to prevent immediate popup overlap
					return AppController.Instance.CurrentState != AppState.Bootup;
				default:
					return false;
			}
		}
		
		
		private void TryHideBusyPopup()
		{
			// Called without first checking PopupIsShown, whether or not a phase showed the busy
			// popup.
			MainUI.Instance.HidePopup(PopupKind.Busy);
		}

		public Optional<PenStartupPhaseKind> CurrentPhaseKind
		{
			get
			{
				// Without this check, a stopped sequence would hit ExecutingPhaseKind, which
				// dereferences a null current phase.
				if (_startupSequence.IsExecutingPhase)
				{
					return Optional<PenStartupPhaseKind>.Of(_startupSequence.ExecutingPhaseKind);
				}

				return Optional<PenStartupPhaseKind>.Empty();
			}
		}
	}

}
