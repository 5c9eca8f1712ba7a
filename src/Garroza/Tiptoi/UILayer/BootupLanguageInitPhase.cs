/*
 * Startup phase that settles the UI language and finishes once it has localized. It uses the
 * language already stored by the manager controller. If that is UNINITIALIZED, it uses German when
 * the device language is German. Otherwise it shows a language selection screen and waits for its
 * OnLanguageSelected event.
 */
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.AppControl.Divisions;
using Garroza.Tiptoi.UILayer.Bootup.LanguageInit;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
public class BootupLanguageInitPhase : AppBootupPhase {
  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.LanguageInit;
  Language CurrentManagerLanguage { get; set; }

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();
    CurrentManagerLanguage = TiptoiServices.ManagerController.GetLanguage();
    TryLocalizeWithManagerLanguage();
  }

  void TryLocalizeWithManagerLanguage() {
    if (CurrentManagerLanguage == Language.UNINITIALIZED) {
      TryLocalizeWithSystemLanguage();
      return;
    }

    LocalizeUi(CurrentManagerLanguage);
  }

  void TryLocalizeWithSystemLanguage() {
    // Only German is taken automatically from the device setting; every other system language
    // sends the user to the selection screen.
    if (Application.systemLanguage != SystemLanguage.German) {
      ShowLanguageSelection();
      return;
    }

    LocalizeUi(Language.GERMAN);
  }

  void OnLanguageSelected(Language language) {
    HideLanguageSelection();
    LocalizeUi(language);
  }

  /// <summary>
  /// The chosen language is also stored through SetLanguage, so a later launch takes the
  /// manager-language path.
  /// </summary>
  void LocalizeUi(Language language) {
    TiptoiServices.ManagerController.SetLanguage(language);
    AppController.Instance.UserInterfaceController.Localize(LanguageHelper.ConvertLanguageToLanguageKind(language));
    IsComplete = true;
  }

  /// <summary>
  /// The subscription is removed in HideLanguageSelection, which prevents further selections from
  /// localizing again after this phase.
  /// </summary>
  void ShowLanguageSelection() {
    LanguageSelection.OnLanguageSelected += OnLanguageSelected;
    MainUI.Instance.EnterBootupLanguageSelection();
    AppController.Instance.UserInterfaceController.BackgroundUiViewController.frameBackground.gameObject.SetActive(false);
  }

  void HideLanguageSelection() {
    LanguageSelection.OnLanguageSelected -= OnLanguageSelected;
    MainUI.Instance.ExitBootupLanguageSelection();
    AppController.Instance.UserInterfaceController.BackgroundUiViewController.frameBackground.gameObject.SetActive(true);
  }
}
}
