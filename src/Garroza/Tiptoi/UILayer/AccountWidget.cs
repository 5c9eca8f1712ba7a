/*
 * Shows the signed-in user's name and email in a panel with a logout button and a link to the
 * online account, and opens or closes the panel through Animator triggers. Wake stores the logout
 * callback, wires the logout button and snaps the panel shut without animation. Localize fills the
 * button texts and wires the account link. DisplayData fills in the user fields and then opens the
 * panel with animation. IsExpanded reports the state set by the last Expand or Retract call.
 */
using System;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    public class AccountWidget : UIElement {
        [InjectedComponent(true)][SerializeField] private Animator      _animator;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _nameTextMesh;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _emailTextMesh;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _logoutButtonTextMesh;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _toOnlineAccountTextMesh;
        [InjectedComponent(true)][SerializeField] private Button         _logoutButton;
        [InjectedComponent(true)][SerializeField] private Button         _toOnlineAccountButton;

        private OnButtonClick _onLogoutButtonClick;

        private bool _isExpanded;

        private const string EXPAND_ANIMATION_TRIGGER   = "Expand";
        private const string RETRACT_ANIMATION_TRIGGER  = "Retract";
        private const string EXPANDED_ANIMATION_TRIGGER = "Expanded";
        private const string RETRACTED_ANIMATION_TRIGGER = "Retracted";

        /// <summary>
        /// Puts the surname first: prename "A" and surname "B" display as "B, A".
        /// </summary>
        private const string NAME_FORMAT = "{0}, {1}";

        public void Wake(OnButtonClick onLogoutButtonClick) {
            _onLogoutButtonClick = onLogoutButtonClick;
            // The listener is added on every call, so calling Wake twice would run the logout
            // callback twice per click.
            _logoutButton.onClick.AddListener(OnLogoutButtonClick);
            Retract(false);
        }

        public void Localize() {
            _logoutButtonTextMesh.Text = LocalizationManager.Instance.Get("header_userhub_logout");
            _toOnlineAccountTextMesh.Text = 
                TextMeshLinker.ToLinkText(Localizer.Get("header_userhub_to_account"), ExternalLinks.GetOnlineAccountUrl(), false);
            // Appends the link sprite after the linked text, wrapped in a size-14 tag.
            _toOnlineAccountTextMesh.Text += " <size=14>" + TextMeshLinker.GetLinkTextSprite();
            // Removing the listener before adding it keeps a single listener however often
            // Localize runs, so each click opens the URL once.
            _toOnlineAccountButton.onClick.RemoveListener(OnToOnlineAccountButtonClick);
            _toOnlineAccountButton.onClick.AddListener(OnToOnlineAccountButtonClick);
        }

        public void DisplayData(string prename, string surname, string email) {
            _nameTextMesh.Text = String.Format(NAME_FORMAT, surname, prename);
            _emailTextMesh.Text = email;
            Expand(true);
        }

        public void Expand(bool animate) {
            // Without animation, the "Expanded" state trigger is used so the animator jumps
            // straight to the end state.
            string expandAnimationTrigger = animate ? EXPAND_ANIMATION_TRIGGER : EXPANDED_ANIMATION_TRIGGER;
            _animator.SetTrigger(expandAnimationTrigger);
            _isExpanded = true;
        }

        public void Retract(bool animate) {
            string retractAnimationTrigger = animate ? RETRACT_ANIMATION_TRIGGER : RETRACTED_ANIMATION_TRIGGER;
            // The trigger is set only when the animator has a controller and is active.
            // _isExpanded is still set to false, so the flag can read retracted while nothing
            // visible changed.
            if (_animator.runtimeAnimatorController != null && _animator.isActiveAndEnabled) {
                _animator.SetTrigger(retractAnimationTrigger);
            }
            _isExpanded = false;
        }

        private void OnLogoutButtonClick() {
            _onLogoutButtonClick.Invoke();
        }

        private void OnToOnlineAccountButtonClick() {
            Application.OpenURL(ExternalLinks.GetOnlineAccountUrl());
        }

        public bool IsExpanded => _isExpanded;
    }
}
