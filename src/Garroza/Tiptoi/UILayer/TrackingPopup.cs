/*
 * Two-button popup whose message embeds a privacy policy link, with a separate imprint link below
 * it. On each Show both texts are rebuilt from localized strings. The link ids are bound to
 * handlers that open the matching legal notice URL through Application.OpenURL.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class TrackingPopup : TwoButtonPopup
    {
        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _messageText;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _imprintText;

        private const string IMPRINT_LINK_ID = "ImprintLink";
        private const string PRIVACY_POLICY_LINK_ID = "PrivacyPolicyLink";

        private void GenerateMessageTextAndSetupLink()
        {
            string privacyPolicyLink = TextMeshLinker.ToLinkText(Localizer.Get("popup_tracking_privacy_policy"), PRIVACY_POLICY_LINK_ID, applyHyperLinkStyle: true);
            string msg = Localizer.Get("popup_tracking_message");
            // The localized message is a format string; the link text fills its {0} placeholder.
            this._messageText.Text = string.Format(msg, privacyPolicyLink);

            TextMeshLinker linker = _messageText.GetComponent<TextMeshLinker>();
            // RemoveCallbacks runs before AddCallback on each Show, because the binding is redone
            // every time.
            linker.RemoveCallbacks();
            linker.AddCallback(PRIVACY_POLICY_LINK_ID, OnPrivacyPolicyLinkClicked);
        }

        private void GenerateImprintTextAndSetupLink()
        {
            string imprintLink = TextMeshLinker.ToLinkText(Localizer.Get("navigationbar_imprint"), IMPRINT_LINK_ID, applyHyperLinkStyle: true);
            _imprintText.Text = imprintLink;

            TextMeshLinker linker = _imprintText.GetComponent<TextMeshLinker>();
            linker.RemoveCallbacks();
            linker.AddCallback(IMPRINT_LINK_ID, OnImprintButtonClicked);
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            // Both buttons come from TwoButtonPopup; only the texts and links are added here.
            GenerateMessageTextAndSetupLink();
            GenerateImprintTextAndSetupLink();
        }

        private void OnPrivacyPolicyLinkClicked()
        {
            Application.OpenURL(ExternalLinks.GetLegalNoticeUrlForTracking());
        }

        private void OnImprintButtonClicked()
        {
            Application.OpenURL(ExternalLinks.GetLegalNoticeUrl());
        }
    }
}
