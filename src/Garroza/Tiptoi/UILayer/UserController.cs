/*
 * Holds the signed-in user and their license list, and turns account UI input into UserService
 * calls. For each call, success comes back to a handler here and failure goes to UserErrorHandler.
 * On each change of user or licenses, the hub region, the web view and any shown license screens
 * are refreshed. Setup order matters: InstantiateChildren, then Wake, then Init. Completion
 * callbacks for login and license loading are stored between the request and its reply, and each
 * is cleared before it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;

namespace Garroza.Tiptoi.UILayer
{
	public class UserController : MonoBehaviour, IUserDisplayRegistrable, IUserAccountManager
	{
		/// <summary>
		/// This is true only when the preferred language is LanguageKind.de, and it is evaluated
		/// anew on every read.
		/// </summary>
		public static bool LanguageSupportsUserFunctionality => LocalizationManager.Instance.PreferredLanguage == LanguageKind.de;
		
		public Optional<User> CurrentUser { get; set; }
		public Optional<List<AudioContentLicense>> CurrentLicenses { get; set; }

		public AccountLicensesValidator AccountLicensesValidator { get; private set; }
		
		public bool RememberUser => _userService.RememberUser;
		public bool HasLoggedInBefore => _userService.HasLoggedInBefore;

		/// <summary>
		/// Set by RequestNewPassword and read by the success popup, so the popup shows the address
		/// of the latest request.
		/// </summary>
		public string CachedPasswordResetEmail { get; private set; }
		
		[InjectedComponent(false)]
		[SerializeField]
		private ProductDetailOverlay _productDetailOverlay;
		[InjectedComponent(false)]
		[SerializeField]
		private UserHubRegion _userHubRegion;
		[InjectedComponent(false)]
		[SerializeField]
		private AudioScreen _audioScreen;
		[InjectedComponent(false)]
		[SerializeField]
		private PenScreen _penScreen;
		
		private IUserControllerAuthority _authority;
		
		private UserService _userService;
		private UserErrorHandler _errorHandler;
		
		private LocalizationManager _localizationManager;
		
		private Optional<Action> _onLoginComplete;
		private Optional<Action> _onLoadLicensesComplete;

		/// <summary>
		/// Must run before Wake, because Wake passes the authority to the error handler created
		/// here.
		/// </summary>
		public void InstantiateChildren()
		{
			_errorHandler = new UserErrorHandler();
			AccountLicensesValidator = new AccountLicensesValidator();
		}

		public void Wake(IUserControllerAuthority authority)
		{
			CurrentUser = Optional<User>.Empty();
			CurrentLicenses = Optional<List<AudioContentLicense>>.Empty();
			_onLoginComplete = Optional<Action>.Empty();
			_onLoadLicensesComplete = Optional<Action>.Empty();
			
			_authority = authority;
			_userService = UnitySingleton<UserService>.Instance;
			WakeChildren();
		}

		private void WakeChildren()
		{
			_errorHandler.Wake(_authority);
		}

		/// <summary>
		/// Clearing the user here refreshes the hub region, the web view and any shown license
		/// screens, so those screen fields must already be set. The localization field is assigned
		/// only afterwards, and the loader popups depend on it, so Init must come before any user
		/// input.
		/// </summary>
		public void Init()
		{
			UpdateUser(null);
			_localizationManager = LocalizationManager.Instance;
		}

		public void RegisterProductDetailOverlay(ProductDetailOverlay productDetailOverlay)
		{
			_productDetailOverlay = productDetailOverlay;
		}

		public void RegisterUserHubRegion(UserHubRegion userHubRegion)
		{
			_userHubRegion = userHubRegion;
		}

		public void RegisterAudioScreen(AudioScreen audioScreen)
		{
			_audioScreen = audioScreen;
		}
		
		public void RegisterPenScreen(PenScreen penScreen)
		{
			_penScreen = penScreen;
		}

		public void OnAccountOverlayLoginInput(string userEmail, string password, bool stayLoggedIn)
		{
			ShowLoginLoaderPopup();
			// On success, OnLoginComplete stores the user, hides the busy popup and the account
			// overlay, and runs any cached callback.
			_userService.Login(userEmail, password,
				OnLoginComplete, _errorHandler.OnLoginUserError, 
				null, stayLoggedIn);
		}

		public void OnAccountOverlayRegisterInput(string userEmail, string prename, string surname, AccountGender gender, bool registerNewsletter)
		{
			UserRegistration userRegistration = new UserRegistration();
			userRegistration.Gender = GetUserRegistrationGender(gender);
			userRegistration.Name = prename;
			userRegistration.Lastname = surname;
			userRegistration.Mail = userEmail;
			userRegistration.RegisterForNewsletter = registerNewsletter;
			
			ShowRegisterLoaderPopup();
			_userService.RegisterUser(userRegistration, OnRegisterUserComplete, _errorHandler.OnUserRegisterError);

			// The start is tracked as soon as the request is sent, before its outcome is known.
			TrackingManager.StartedUserRegistration(registerNewsletter);
		}

		public void RequestNewPassword(string userEmail, Action<string> onNonExistentEmailCallback)
		{
			ShowResetPasswordLoaderPopup();
			CachedPasswordResetEmail = userEmail;

			// The lambda captures the address and the callback, so the error handler can pass the
			// address back when the server reports it as unknown.
			OnError onError = (ex) => _errorHandler.OnPasswordResetError(ex, userEmail, onNonExistentEmailCallback);

			_userService.InitiatePasswordReset(userEmail, OnPasswordResetComplete, onError);
		}

		public void OnLogoutInput()
		{
			// While audio is still queued for install, the user must confirm first. Only the
			// accept button logs out, and decline does nothing.
			if (TiptoiServices.PenController.InstallQueueContainsAudio)
			{
				LocalizationManager localizer = LocalizationManager.Instance;
				MainUI.Instance.ShowPopup(new TwoButtonPopupData(localizer.Get("popup_logout_while_installing_audio_head"),
					localizer.Get("popup_logout_while_installing_audio_message"),
					new PopupButtonData(localizer.Get("popup_logout_while_installing_audio_accept"), LogoutUser),
					new PopupButtonData(localizer.Get("popup_logout_while_installing_audio_decline"), null)));
			}
			else
			{
				LogoutUser();
			}
		}

		public void LoginAutomaticallyOrShowAccountOverlay(Action onLoginCompleteCallback = null)
		{
			// A remembered user is loaded without the overlay. Otherwise the callback waits until
			// a login through the overlay reaches OnLoginComplete.
			if (RememberUser)
			{
				LoginAutomatically(onLoginCompleteCallback);
			}
			else
			{
				CacheLoginCompleteCallback(onLoginCompleteCallback);
				MainUI.Instance.RequestShowOverlay(ContentOverlayKind.Account, new ContentOverlayData());
			}
		}

		public void LoginAutomatically(Action onLoginCompleteCallback = null)
		{
			CacheLoginCompleteCallback(onLoginCompleteCallback);
			_userService.LoadCurrentUser(OnLoginComplete, _errorHandler.OnLoginUserError);
		}

		private void CacheLoginCompleteCallback(Action onComplete)
		{
			// A null argument leaves any earlier cached callback in place.
			// ClearLoginCompleteCallback is what drops it.
			if (onComplete != null)
			{
				_onLoginComplete = Optional<Action>.Of(onComplete);
			}
		}

		private void InvokeCachedLoginCompleteCallback()
		{
			if (_onLoginComplete.IsPresent)
			{
				Action temp = _onLoginComplete.Get();
				// Emptied before invoking, so the callback runs once, and a callback that caches a
				// new one does not have it wiped.
				_onLoginComplete = Optional<Action>.Empty();
				temp.Invoke();
			}
		}

		public void LogoutUser()
		{
			// Queued installs are cancelled before the session ends. The check repeats here
			// because the confirm popup runs this later and callers can also reach it directly.
			if (TiptoiServices.PenController.InstallQueueContainsAudio)
			{
				TiptoiServices.PenController.InstallDivision.ForceCancelQueueAndClear();
			}
			
			_userService.Logout();
			// Clearing the user also clears the licenses and refreshes the screens before the
			// authority is told.
			UpdateUser(null);
			_authority.OnUserLoggedOut();
		}
		
		public void LoadLicenses(bool showBusyPopup = true, Action onComplete = null)
		{
			if (showBusyPopup)
			{
				ShowLicensesLoaderPopup();
			}
			// Unlike the login callback, this always replaces the pending one, so passing null
			// drops a callback still waiting from an earlier call.
			_onLoadLicensesComplete = onComplete == null ? Optional<Action>.Empty() : Optional<Action>.Of(onComplete);
			_userService.LoadLicenses(OnLoadLicensesComplete, _errorHandler.OnLoadLicensesError);
		}

		private void OnLoginComplete(User user)
		{
			UpdateUser(user);
			
			MainUI.Instance.HidePopup(PopupKind.Busy);

			HideAccountOverlay();
			
			InvokeCachedLoginCompleteCallback();
		}

		/// <summary>
		/// Registration does not sign the user in: CurrentUser is left unchanged and only a success
		/// popup is shown.
		/// </summary>
		private void OnRegisterUserComplete(User user)
		{
			MainUI.Instance.HidePopup(PopupKind.Busy);
			
			HideAccountOverlay();
			MainUI.Instance.ShowPopup(new OneButtonPopupData(_localizationManager.Get("popup_user_register_success_head"),
				_localizationManager.Get("popup_user_register_success_message"),
				new PopupButtonData(_localizationManager.Get("popup_user_register_success_button"), null)));
			
			TrackingManager.CompletedUserRegistration();
		}

		private void OnLoadLicensesComplete(List<AudioContentLicense> licenses)
		{
			// The busy popup is hidden even when LoadLicenses was called with showBusyPopup false.
			MainUI.Instance.HidePopup(PopupKind.Busy);
			UpdateUserLicenses(licenses);

			if (_onLoadLicensesComplete.IsPresent)
			{
				// The callback is read and cleared before it runs, so it can call LoadLicenses
				// again without its new callback being erased.
				Action callback = _onLoadLicensesComplete.Get().Invoke;
				_onLoadLicensesComplete = Optional<Action>.Empty();
				callback.Invoke();
			}
		}

		private void OnPasswordResetComplete(object obj)
		{
			MainUI.Instance.HidePopup(PopupKind.Busy);
			MainUI.Instance.ShowPopup(
				new OneButtonPopupData(LocalizationManager.Instance.Get("popup_reset_password_complete_head"),
					string.Format(LocalizationManager.Instance.Get("popup_reset_password_complete_message"), CachedPasswordResetEmail),
					new PopupButtonData(LocalizationManager.Instance.Get("popup_reset_password_complete_confirm"), null)));
		}
		
		private void UpdateUser(User user)
		{
			// A null user clears the licenses along with the user. A login keeps whatever licenses
			// are already stored until the next load.
			if (user == null)
			{
				CurrentUser = Optional<User>.Empty();
				UpdateUserLicenses(null);
			}
			else
			{
				CurrentUser = Optional<User>.Of(user);
			}
			
			_userHubRegion.UpdateUser();
			WebViewController.OnUpdateUser();
		}

		private void UpdateUserLicenses(List<AudioContentLicense> licenses)
		{
			CurrentLicenses = licenses == null ? Optional<List<AudioContentLicense>>.Empty() : Optional<List<AudioContentLicense>>.Of(licenses);
			// Only the screens currently shown are told to refresh.
			if (_productDetailOverlay.IsShown)
			{
				_productDetailOverlay.UpdateLicenses();
			}
			if (_audioScreen.IsShown)
			{
				_audioScreen.UpdateLicenses();
			}
			if (_penScreen.IsShown)
			{
				_penScreen.UpdateLicenses();
			}
		}
		
		/// <summary>
		/// Female maps to "f"; every other value is sent as "m".
		/// </summary>
		private string GetUserRegistrationGender(AccountGender gender)
		{
			if (gender == AccountGender.Female)
			{
				return "f";
			}

			return "m";
		}

		private void ShowLoginLoaderPopup()
		{
			MainUI.Instance.ShowPopup(new BusyPopupData(_localizationManager.Get("popup_user_logging_in_head"), _localizationManager.Get("popup_user_logging_in_message")));
		}
		
		private void ShowRegisterLoaderPopup()
		{
			MainUI.Instance.ShowPopup(new BusyPopupData(_localizationManager.Get("popup_user_register_head"), _localizationManager.Get("popup_user_register_message")));
		}

		private void ShowLicensesLoaderPopup()
		{
			MainUI.Instance.ShowPopup(new BusyPopupData(_localizationManager.Get("popup_user_load_licenses_busy_head"), _localizationManager.Get("popup_user_load_licenses_busy_message")));
		}

		private void ShowResetPasswordLoaderPopup()
		{
			MainUI.Instance.ShowPopup(new BusyPopupData(_localizationManager.Get("popup_reset_password_busy_head"), _localizationManager.Get("popup_reset_password_busy_message")));
		}

		private void HideAccountOverlay()
		{
			MainUI.Instance.HideOverlay(ContentOverlayKind.Account);
		}

		public void ClearLoginCompleteCallback()
		{
			_onLoginComplete = Optional<Action>.Empty();
		}

		public void OnLoadLicenseError()
		{
			// Reached from the error handler when a license load fails. It drops the validator's
			// running request and the pending load callback, so neither continues after the error.
			AccountLicensesValidator.OnErrorHandled();
			_onLoadLicensesComplete = Optional<Action>.Empty();
		}
	}
}
