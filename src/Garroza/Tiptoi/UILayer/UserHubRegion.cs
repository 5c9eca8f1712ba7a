/*
 * Runs the header's user hub: a settings button on the left, and login and shop buttons plus an
 * account widget on the right. Wake wires the click handlers and publishes the shop button through
 * a static property. Localize caches the login texts and lays out the columns, and UpdateUser
 * later swaps the login text and icon when the signed-in user changes. Clicking login toggles the
 * account widget for a signed-in user or otherwise asks MainUI for the account overlay. The right
 * column appears only when the current language supports user functionality.
 */
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class UserHubRegion : UIElement
    {
        [InjectedComponent(true)]
        [SerializeField]
        private RectTransform _leftColumn;

        [InjectedComponent(true)]
        [SerializeField]
        private UserHubRegionButton _settingsButton;

        [Space]
        [InjectedComponent(true)]
        [SerializeField]
        private RectTransform _rightColumn;

        [InjectedComponent(true)]
        [SerializeField]
        private UserHubRegionButton _loginButton;

        [InjectedComponent(true)]
        [SerializeField]
        private UserHubShopButton _shopButton;

        [InjectedComponent(true)]
        [SerializeField]
        private Image _loggedInIconImage;

        [InjectedComponent(true)]
        [SerializeField]
        private AccountWidget _accountWidget;

        [Inline(true)]
        [SerializeField]
        private float _elementPadding;

        /// <summary>
        /// Set in Wake to this region's shop button, so when several regions are woken the last one
        /// wins.
        /// </summary>
        public static UserHubShopButton ShopButton { get; set; }

        private OnButtonClick _onLanguageButtonClicked;
        private OnButtonClick _onSettingsButtonClicked;
        private IUserAccountManager _userAccountManager;
        private string _localizedLoginButtonText;
        private string _localizedLoggedInButtonText;

        public void Wake(IUserAccountManager userAccountManager, OnButtonClick onSettingsButtonClicked)
        {
            _userAccountManager = userAccountManager;
            _onSettingsButtonClicked = onSettingsButtonClicked;
            _accountWidget.Wake(OnLogoutButtonClicked);
            _accountWidget.gameObject.SetActive(true);

            _loginButton.Wake();
            _loginButton.OnDeselectedCallback = OnLoginButtonDeselected;
            _loginButton.RegisterOnClickCallback(OnLoginButtonClicked);

            _shopButton.Wake();
            _shopButton.RegisterOnClickCallback(OnShopButtonClicked);
            ShopButton = _shopButton;

            // The settings button gets no Wake call here, only its click handler.
            _settingsButton.RegisterOnClickCallback(OnSettingsButtonClicked);
        }

        public void Localize()
        {
            // Both texts are cached because UpdateUser reuses them; before Localize runs, both
            // fields are still null.
            _localizedLoginButtonText = LocalizationManager.Instance.Get("header_userhub_login");
            _localizedLoggedInButtonText = LocalizationManager.Instance.Get("header_userhub_logged_in");
            _loginButton.Text = TiptoiServices.CurrentUser.IsPresent ? _localizedLoggedInButtonText : _localizedLoginButtonText;
            _shopButton.Text = LocalizationManager.Instance.Get("header_userhub_shop");
            _settingsButton.Text = LocalizationManager.Instance.Get("header_userhub_settings");
            _accountWidget.Localize();
            Layout();
        }

        private void Layout()
        {
            // Forcing the mesh updates first makes the preferred widths below reflect the texts
            // that were just set.
            _loginButton.UpdateTextMeshGeometry();
            _shopButton.UpdateTextMeshGeometry();
            _settingsButton.UpdateTextMeshGeometry();
            var settingsWidth = _settingsButton.PrefferedWidth;
            var rightWidth = 0f;
            _rightColumn.gameObject.SetActive(false);

            if (UserController.LanguageSupportsUserFunctionality)
            {
                // The right column is as wide as the wider of the login and shop buttons.
                rightWidth = _loginButton.PrefferedWidth > _shopButton.PrefferedWidth ? _loginButton.PrefferedWidth : _shopButton.PrefferedWidth;
                _rightColumn.gameObject.SetActive(true);
            }

            // Example: settings 120, login 150, shop 100 and padding 10 give a left column of 130,
            // a right column of 150 + 20 = 170 and a Width of 300; without user functionality the
            // right column is hidden but still counts 20.
            settingsWidth += _elementPadding;
            rightWidth += _elementPadding * 2;
            Width = settingsWidth + rightWidth;
            _leftColumn.anchoredPosition = new Vector2(_elementPadding, 0f);
            _leftColumn.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, settingsWidth);
            _rightColumn.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rightWidth);
        }

        public void UpdateUser()
        {
            // The user is read once so the icon, the label and the widget check below all agree.
            var currentUser = TiptoiServices.CurrentUser.IsPresent ? TiptoiServices.CurrentUser.Get() : null;
            _loggedInIconImage.enabled = currentUser != null;
            _loginButton.Text = currentUser != null ? _localizedLoggedInButtonText : _localizedLoginButtonText;

            // When the user is gone, an open widget is closed so it no longer shows the previous
            // user's data.
            if (currentUser == null && _accountWidget.IsExpanded)
            {
                RetractWidget();
            }
        }

        private void OnLoginButtonClicked()
        {
            // Without user functionality the login button does nothing, matching the hidden right
            // column.
            if (!UserController.LanguageSupportsUserFunctionality)
            {
                return;
            }

            if (_accountWidget.IsExpanded)
            {
                RetractWidget();
            }
            else
            {
                if (TiptoiServices.CurrentUser.IsPresent)
                {
                    // Selecting the button lets OnLoginButtonDeselected close the widget once
                    // focus moves away from it.
                    _loginButton.SetSelected();
                    var user = TiptoiServices.CurrentUser.Get();
                    _accountWidget.DisplayData(user.Name, user.Lastname, user.Mail);
                }
                else
                {
                    MainUI.Instance.RequestShowOverlay(ContentOverlayKind.Account, new ContentOverlayData());
                }
            }
        }

        private void OnLoginButtonDeselected()
        {
            if (_accountWidget.IsExpanded)
            {
                _accountWidget.Retract(true);
            }
        }

        private void OnLogoutButtonClicked()
        {
            // Logout is handed to the account manager; this region closes the widget only when
            // UpdateUser next runs with no user.
            _userAccountManager.OnLogoutInput();
        }

        private void OnShopButtonClicked() => WebViewController.ShowCart();
        private void OnSettingsButtonClicked()
        {
            _onSettingsButtonClicked.Invoke();
        }

        private void RetractWidget()
        {
            // The event system selection is cleared only when it is the login button, leaving any
            // other selected object untouched.
            if (TiptoiEventSystem.Instance.EventSystem.currentSelectedGameObject == _loginButton.Button.gameObject)
            {
                TiptoiEventSystem.Instance.EventSystem.SetSelectedGameObject(null);
            }

            _accountWidget.Retract(true);
        }
    }
}
