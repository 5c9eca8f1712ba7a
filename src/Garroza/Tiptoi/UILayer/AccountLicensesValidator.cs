/*
 * Runs one account check at a time as a chain: login state, a license reload, pen ownership, then
 * removal of installed audio that has no matching license. Each step writes into the
 * ValidationSummary of the single stored request. The license reload and the ownership check
 * resume through callbacks, and the other steps call the next one directly. Resolve ends the chain
 * by clearing the request and passing a copy of the summary to the caller's callback.
 * OnErrorHandled clears the request without calling back.
 */
using System;
using System.Linq;
using UnityEngine;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
	public class AccountLicensesValidator
	{
		/// <summary>
		/// Pairs the summary being filled with the optional completion callback. The three result
		/// properties read and write straight through to ValidationSummary, so it must be set
		/// before they are used.
		/// </summary>
		public class ValidationRequest
		{
			public AccountLicenseValidation ValidationSummary { get; set; }
			public Optional<Action<AccountLicenseValidation>> OnCompleteCallback { get; set; }

			public Optional<bool> LoggedInResult
			{
				get => ValidationSummary.LoggedInResult;
				set => ValidationSummary.LoggedInResult = value;
			}
			
			public Optional<bool> LicensesUpToDateResult
			{
				get => ValidationSummary.LicensesUpToDateResult;
				set => ValidationSummary.LicensesUpToDateResult = value;
			}
			public Optional<OwnershipCheckSummary> OwnershipCheckResult
			{
				get => ValidationSummary.OwnershipCheckResult;
				set => ValidationSummary.OwnershipCheckResult = value;
			}

			public ValidationRequest(AccountLicenseValidation summary, Action<AccountLicenseValidation> onComplete = null)
			{
				ValidationSummary = summary;
				OnCompleteCallback = onComplete == null ? Optional<Action<AccountLicenseValidation>>.Empty() : Optional<Action<AccountLicenseValidation>>.Of(onComplete);
			}
		}
		
		/// <summary>
		/// Empty means idle. Every step below calls Get on this field, so a step may run only while
		/// a request is stored.
		/// </summary>
		private Optional<ValidationRequest> _currentRequest = Optional<ValidationRequest>.Empty();

		public void Validate(Action<AccountLicenseValidation> onComplete = null)
		{
			AccountLicenseValidation summary = new AccountLicenseValidation();
			CreateNewValidationRequest(summary, onComplete, out bool success);
			if (success)
			{
				ValidateLogin();
			}
			else
			{
				// A refused call still reports back, with a fresh summary that was never filled
				// in, and the running request is left untouched.
				onComplete?.Invoke(summary);
			}
		}
		
		private void CreateNewValidationRequest(AccountLicenseValidation summary, Action<AccountLicenseValidation> onComplete, out bool success)
		{
			if (_currentRequest.IsPresent)
			{
				Debug.LogWarning("Tried to validate during an ongoing validation. This is not allowed.");
				success = false;
				return;
			}
			
			_currentRequest = Optional<ValidationRequest>.Of(new ValidationRequest(summary, onComplete));
			success = true;
		}

		private void Resolve()
		{
			ValidationRequest request = _currentRequest.Get();
			
			AccountLicenseValidation copySummary = AccountLicenseValidation.CreateCopyFrom(request.ValidationSummary);
			
			Action<AccountLicenseValidation> callback = request.OnCompleteCallback.IsPresent ? request.OnCompleteCallback.Get().Invoke : null;

			// The request is cleared before the callback runs, so the callback can start a new
			// Validate without being refused as overlapping.
			_currentRequest = Optional<ValidationRequest>.Empty();
			
			callback?.Invoke(copySummary);
		}

		public void OnErrorHandled()
		{
			// Drops the request without calling back. UserController calls this when loading
			// licenses fails, so that validation's callback never runs.
			_currentRequest = Optional<ValidationRequest>.Empty();
		}

		private void ValidateLogin()
		{
			_currentRequest.Get().ValidationSummary.LoggedInResult = Optional<bool>.Of(TiptoiServices.CurrentUser.IsPresent);
			OnLoginValidationComplete();
		}

		private void OnLoginValidationComplete()
		{
			if (!_currentRequest.Get().LoggedInResult.Get())
			{
				Resolve();
			}
			else
			{
				ValidateLicensesAreUpToDate();
			}
		}

		private void ValidateLicensesAreUpToDate()
		{
			// This starts as false and becomes true only in the load callback, so a failed load
			// leaves it false.
			_currentRequest.Get().LicensesUpToDateResult = Optional<bool>.Of(false);
			TiptoiServices.UserController.LoadLicenses(true, OnLicenesUpToDateValidationComplete);
		}

		private void OnLicenesUpToDateValidationComplete()
		{
			_currentRequest.Get().LicensesUpToDateResult = Optional<bool>.Of(true);
			ValidatePenOwnership();
		}

		private void ValidatePenOwnership()
		{
			_currentRequest.Get().OwnershipCheckResult = Optional<OwnershipCheckSummary>.Of(new OwnershipCheckSummary());
			TiptoiServices.PenController.StartOwnershipChecks();
		}

		public void OnPenOwnershipCheckComplete(OwnershipCheckSummary ownershipSummary)
		{
			// The chain resumes here once the pen checks report, and a request must be stored. A
			// pen that is not registered to the current user ends the run before any audio is
			// touched.
			_currentRequest.Get().OwnershipCheckResult = Optional<OwnershipCheckSummary>.Of(ownershipSummary);
			if (!ownershipSummary.IsRegisteredToCurrentUser)
			{
				Resolve();
			}
			else
			{
				ValidateInstalledAudioContent();
			}
		}

		private void ValidateInstalledAudioContent()
		{
			Pen currentPen = TiptoiServices.CurrentPen.Get();
			var currentLicenses= TiptoiServices.UserController.CurrentLicenses.Get();
			var audiosToRemove = new System.Collections.Generic.List<AudioProduct>();

			foreach (var audio in currentPen.InstalledAudioProducts)
			{
				// An audio product is kept only if some license names it as content and is bound
				// to this pen's serial number. A license with no serial number, or one for another
				// pen, does not count.
				if (currentLicenses.Where(l => l.Content == audio && l.PenSerialNumber.IsPresent && l.PenSerialNumber.Get() == currentPen.SerialNumber).Count() == 0)
				{
					audiosToRemove.Add(audio);
				}
			}

			// Collecting first and uninstalling in a second loop keeps the first loop from
			// enumerating a collection that the uninstall calls may change.
			foreach (var audio in audiosToRemove)
			{
				Debug.Log("Removing audio=" + audio.Name + " since no license assigned to this pen was found.");
				TiptoiServices.PenController.UninstallAudio(audio);
			}
			
			Resolve();
		}
	}
}
