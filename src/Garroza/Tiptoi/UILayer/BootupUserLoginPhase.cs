/*
 * Startup phase for user login, used only when the current language supports user features. A
 * remembered user is logged in automatically and the phase completes on success. Otherwise the
 * phase completes with a flag set so that the account overlay appears after bootup.
 */
namespace Garroza.Tiptoi.UILayer {
public class BootupUserLoginPhase : AppBootupPhase {
  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.UserLogin;

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();
    if (UserController.LanguageSupportsUserFunctionality) {
      if (TiptoiServices.UserController.RememberUser) {
        TiptoiServices.UserController.LoginAutomatically(CompleteBySuccessfulLogin);
        return;
      }
      CompleteAndShowOverlayAfterBootup();
    } else {
      IsComplete = true;
    }
  }

  void CompleteBySuccessfulLogin() {
    IsComplete = true;
  }

  /// <summary>
  /// Meant to be called from outside when the automatic login fails, since only a success callback
  /// is passed to LoginAutomatically.
  /// </summary>
  public void CompleteByFailedLogin() {
    CompleteAndShowOverlayAfterBootup();
  }

  void CompleteAndShowOverlayAfterBootup() {
    AppController.Instance.NavigationDivision.ShowAccountOverlayAfterBootup = true;
    IsComplete = true;
  }
}
}
