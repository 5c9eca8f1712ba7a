/*
 * Gives the rest of the app one static access point to the main UI view controller.
 * DeclareAsSingleton publishes the instance and the ViewController setter attaches the controller.
 * Until both have happened, Instance is null or the forwarding members throw a
 * NullReferenceException. Nearly every member forwards one-to-one to the view controller. Screen
 * and overlay requests instead go through AppController.Instance.NavigationDivision, so navigation
 * logic decides how they are shown.
 */
using System;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class MainUI
    {
        public UnityEngine.Camera CameraInstance => ViewController.CameraInstance;
        public ProductAnimator ProductAnimator => ViewController.ProductAnimator;
        /// <summary>
        /// Only the setter is public; reads happen through the forwarding members below.
        /// </summary>
        public MainUIViewController ViewController { private get; set; }
        public static MainUI Instance => _instance;

        private static MainUI _instance;

        public void OnEnterBootup() => ViewController.OnEnterBootup();
        public void EnterBootupLanguageSelection() => ViewController.EnterBootupLanguageSelection();
        public void ExitBootupLanguageSelection() => ViewController.ExitBootupLanguageSelection();
        public void OnBootupComplete() => ViewController.OnBootupComplete();
        public void UpdateBootupCoverProgress(float normalizedProgress) => ViewController.UpdateBootupCoverProgress(normalizedProgress);
        /// <summary>
        /// A null or omitted data argument is replaced by an empty Optional, so the navigation
        /// division always receives a value.
        /// </summary>
        public void RequestShowScreen(ContentScreenKind screenKind, Optional<ContentScreenData> data = null) => AppController.Instance.NavigationDivision.RequestShowScreen(screenKind, data ?? Optional<ContentScreenData>.Empty());
        public void TryClosePenDependendScreens() => ViewController.TryClosePenDependendScreens();
        public void TryCloseLicenseDependendScreens() => ViewController.TryCloseLicenseDependendScreens();
        public bool IsContentScreenActive(ContentScreenKind screenKind) => ViewController.IsContentScreenActive(screenKind);
        public void SelectDownloadSearchbar() => ViewController.SelectDownloadSearchbar();
        /// <summary>
        /// Hiding an overlay goes straight to the view controller, while showing one is routed
        /// through the navigation division.
        /// </summary>
        public void RequestShowOverlay(ContentOverlayKind overlayKind, ContentOverlayData data, Action onShowingCompleted = null) => AppController.Instance.NavigationDivision.OnShowOverlayRequest(overlayKind, data, onShowingCompleted);
        public void HideOverlay(ContentOverlayKind kind) => ViewController.HideOverlay(kind);
        public AccountOverlay GetAccountOverlay() => ViewController.GetAccountOverlay();
        public bool IsContentOverlayShown(ContentOverlayKind kind) => ViewController.IsContentOverlayShown(kind);
        public ContentOverlay ActiveOverlay => ViewController.ActiveOverlay;
        /// <summary>
        /// True whenever the view controller reports any active overlay; no overlay kind is
        /// checked.
        /// </summary>
        public bool OverlayIsShown => ActiveOverlay != null;
        public void ShowPopup(PopupData data) => ViewController.ShowPopup(data);
        public void HidePopup(PopupKind kind = PopupKind.Default) => ViewController.HidePopup(kind);
        public void HideAllPopups() => ViewController.HideAllPopups();
        public bool PopupIsShown(PopupKind kind) => ViewController.PopupIsShown(kind);
        public bool PopupIsShown() => ViewController.PopupIsShown();
        public void SetProgressPopupProgress(float normalizedProgress) => ViewController.SetProgressPopupProgress(normalizedProgress);
        public TwoButtonInputFieldPopup TwoButtonInputFieldPopup => ViewController.TwoButtonInputFieldPopup;
        public void DeclareAsSingleton() => _instance = this;
    }
}
