/*
 * Turns failures from user service calls into UI reactions. Each public handler logs the exception
 * and tries to hide process popups. It then picks a reaction by testing the exception in order:
 * timeout, network failure, then a specific HTTP status, and falls back to a common error popup.
 * Wake must receive the authority first. The login and license handlers also reset state in
 * UserController.
 */
using System;
using UnityEngine;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
	public class UserErrorHandler : ErrorHandler
	{
		private IUserControllerAuthority _authority;

		public void Wake(IUserControllerAuthority authority)
		{
			_authority = authority;
		}

		public void OnUserRegisterError(Exception exception)
		{
			LogError(exception);
			TryHideProcessIndicationPopups();
			
			if (IsTimeoutException(exception))
			{
				ShowTimeoutPopup();
			}
			else if (IsNetworkException(exception))
			{
				ShowNetworkPopup(CheckExitOnAppBootup);
			}
			else if (IsConflictedEmail(exception))
			{
				AccountOverlay.ShowRegisterConflictError();
			}				
			else
			{
				ShowCommonErrorPopup(exception);
			}
		}

		public void OnLoginUserError(Exception exception)
		{
			LogError(exception);
			TryHideProcessIndicationPopups();
			
			// Dropping the cached callback keeps a later successful login from running the one
			// tied to this failed attempt.
			TiptoiServices.UserController.ClearLoginCompleteCallback();
			
			// During bootup the failure goes to the bootup flow, and no popup is shown.
			if (AppController.Instance.CurrentState == AppState.Bootup)
			{
				AppController.Instance.BootupDivision.OnLoginFailed();
			}
			else
			{
				ShowUIFeedbackOnLoginError(exception);
			}
		}

		private void ShowUIFeedbackOnLoginError(Exception exception)
		{
			if (IsTimeoutException(exception))
			{
				ShowTimeoutPopup();
			}
			else if (IsNetworkException(exception))
			{
				ShowNetworkPopup(CheckExitOnAppBootup);
			}
			else if (IsInvalidCredentials(exception))
			{
				AccountOverlay.ShowAuthenticationError();
			}
			else
			{
				ShowCommonErrorPopup(exception);
			}
		}

		public void OnLoadLicensesError(Exception exception)
		{
			LogError(exception);
			TryHideProcessIndicationPopups();
			
			// Runs before the popup choice, so every license error resets the validator and the
			// pending license callback.
			TiptoiServices.UserController.OnLoadLicenseError();
			
			if (IsTimeoutException(exception))
			{
				ShowTimeoutPopup();
			}
			else if (IsNetworkException(exception))
			{
				ShowNetworkPopup(CheckExitOnAppBootup);
			}
			else
			{
				ShowCommonErrorPopup(exception);
			}
		}

		public void OnPasswordResetError(Exception exception, string userEmail, Action<string> onNonExistentEmailCallback)
		{
			LogError(exception);
			TryHideProcessIndicationPopups();

			if (IsNonExistentEmail(exception))
			{
				// Must not be null on this path, and it receives the address the user typed.
				onNonExistentEmailCallback.Invoke(userEmail);
			}
			else
			{
				ShowCommonErrorPopup(exception);
			}
		}
		
		/// <summary>
		/// Passed to the network popups: if the app is still booting when this runs, it quits.
		/// </summary>
		private void CheckExitOnAppBootup()
		{
			if (AppController.Instance.CurrentState == AppState.Bootup)
			{
				AppController.Instance.RequestApplicationQuit();
			}
		}
		
		private bool IsInvalidCredentials(Exception exception)
		{
			// The exact type is compared, so a subclass of HttpErrorException never matches. A 400
			// means bad credentials, a 409 a taken email at registration, and a 502 an unknown
			// email at password reset.
			return exception.GetType() == typeof(HttpErrorException) && (exception as HttpErrorException).Status == System.Net.HttpStatusCode.BadRequest;
		}
		
		private bool IsConflictedEmail(Exception exception)
		{
			return exception.GetType() == typeof(HttpErrorException) && (exception as HttpErrorException).Status == System.Net.HttpStatusCode.Conflict;
		}

		private bool IsNonExistentEmail(Exception exception)
		{
			return exception.GetType() == typeof(HttpErrorException) && (exception as HttpErrorException).Status == System.Net.HttpStatusCode.BadGateway;
		}
		

		/// <summary>
		/// Fetched from MainUI on every access rather than stored.
		/// </summary>
		private AccountOverlay AccountOverlay => MainUI.Instance.GetAccountOverlay();
		private IUserControllerAuthority Authority => _authority;
	}
}
