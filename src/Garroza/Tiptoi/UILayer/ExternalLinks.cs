/*
 * Holds the app's outbound web addresses as constants and picks the language-specific legal,
 * terms, help and contact pages from LocalizationManager's preferred language. Each of those
 * getters maps fr, it, nl and ru to its own address and sends de, and any other value, to the
 * German one. The struct carries no instance state and only its static members are used. Each
 * language getter reads LocalizationManager.Instance, so calling one before that manager's Wake
 * has set Instance throws on the null reference.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public struct ExternalLinks
    {
        /// <summary>
        /// Privacy notice pages, one per supported language; GetLegalNoticeUrl selects among them.
        /// </summary>
        const string LEGAL_NOTICE_DE = "https://assets.vendor.example/legal/privacy/tiptoi_desktop/privacy_german.html";
        const string LEGAL_NOTICE_FR = "https://assets.vendor.example/legal/privacy/tiptoi_desktop/privacy_french.html";
        const string LEGAL_NOTICE_IT = "https://assets.vendor.example/legal/privacy/tiptoi_desktop/privacy_italian.html";
        const string LEGAL_NOTICE_NL = "https://assets.vendor.example/legal/privacy/tiptoi_desktop/privacy_dutch.html";
        const string LEGAL_NOTICE_RU = "https://assets.vendor.example/legal/privacy/tiptoi_desktop/privacy_russian.html";
        
        /// <summary>
        /// In-page fragment identifiers that GetLegalNoticeUrlForTracking appends to the matching
        /// privacy notice address; each must stay paired with its own language's page.
        /// </summary>
        const string LEGAL_NOTICE_HTML_ID_DE = "#content1-t";
        const string LEGAL_NOTICE_HTML_ID_FR = "#content1-1i";
        const string LEGAL_NOTICE_HTML_ID_IT = "#content1-1n";
        const string LEGAL_NOTICE_HTML_ID_NL = "#content1-1k";
        const string LEGAL_NOTICE_HTML_ID_RU = "#content1-z";
        
        /// <summary>
        /// Terms of service pages, one per language, chosen by GetTermsOfServiceUrl.
        /// </summary>
        const string TERMS_OF_SERVICE_DE = "https://assets.vendor.example/legal/terms/tiptoi_desktop/terms_german.html";
	    const string TERMS_OF_SERVICE_FR = "https://assets.vendor.example/legal/terms/tiptoi_desktop/terms_french.html";
        const string TERMS_OF_SERVICE_IT = "https://assets.vendor.example/legal/terms/tiptoi_desktop/terms_italian.html";
        const string TERMS_OF_SERVICE_NL = "https://assets.vendor.example/legal/terms/tiptoi_desktop/terms_dutch.html";
        const string TERMS_OF_SERVICE_RU = "https://assets.vendor.example/legal/terms/tiptoi_desktop/terms_russian.html";

        /// <summary>
        /// Help pages per language, chosen by GetHelpUrul; the Russian path is already
        /// percent-encoded, so it must not be encoded a second time.
        /// </summary>
        const string HELP_DE = "https://www.vendor.example/de/entdecken/marken/tiptoi/tiptoi-service-faq/index.html";
        const string HELP_FR = "https://www.vendor.example/fr/service/foire-aux-questions/index.html";
        const string HELP_IT = "https://www.vendor.example/it/scopri-il-nostro-mondo/i-nostri-marchi/tiptoi/tiptoi-faq/index.html";
        const string HELP_NL = "https://www.vendor.example/nl/ontdek/tiptoi/tiptoi-faq/index.html";
        const string HELP_RU = "https://www.vendor.example/ru/%D0%B2%D0%BE%D0%BF%D1%80%D0%BE%D1%81%D1%8B-%D0%B8-%D0%BE%D1%82%D0%B2%D0%B5%D1%82%D1%8B/index.html";

        /// <summary>
        /// Contact pages per language, chosen by GetContactUrl; the Russian entry is
        /// percent-encoded in the same way as the help page.
        /// </summary>
        const string CONTACT_DE = "https://www.vendor.example/de/service/kontakt/index.html";
        const string CONTACT_FR = "https://www.vendor.example/fr/service/contact/index.html";
        const string CONTACT_IT = "https://www.vendor.example/it/servizi/contatti/index.html";
        const string CONTACT_NL = "https://www.vendor.example/nl/service/contact/index.html";
        const string CONTACT_RU = "https://www.vendor.example/ru/%D0%BA%D0%BE%D0%BD%D1%82%D0%B0%D0%BA%D1%82%D1%8B/index.html";

        /// <summary>
        /// Public constants read directly by callers; unlike the pages above they have no
        /// per-language variants.
        /// </summary>
        public const string WEBSITE_USER_ACCOUNT_URL = "https://www.vendor.example/de/service/kundenkonto/index.html";
        public const string INFO_COMPANY_LOCATIONS_URL = "https://www.vendor-group.example/de/ueber-uns/standorte/index.html";
        public const string INFO_COMPANY_PRODUCTS_URL = "https://www.vendor-group.example/de/marken-produkte/index.html";
        public const string NEWSLETTER_INFO_LINK_ID = "newsletter_info";
        public const string NEWSLETTER_SUPPORT_EMAIL = "internet@vendor.example";
        public const string WIFI_PEN_TUTORIAL = "http://www.pen-product.example/wlan";

        /// <summary>
        /// Reads the preferred language on every call, so the result follows a language change
        /// without any caching here.
        /// </summary>
        public static string GetLegalNoticeUrl()
        {
            var language = LocalizationManager.Instance.PreferredLanguage;
            switch (language)
            {
                case LanguageKind.fr: return LEGAL_NOTICE_FR;
                case LanguageKind.it: return LEGAL_NOTICE_IT;
                case LanguageKind.nl: return LEGAL_NOTICE_NL;
                case LanguageKind.ru: return LEGAL_NOTICE_RU;
                default: return LEGAL_NOTICE_DE;
            }
        }
        
        /// <summary>
        /// Makes the same choice as GetLegalNoticeUrl and adds the fragment, e.g. French yields the
        /// French privacy page followed by #content1-1i.
        /// </summary>
        public static string GetLegalNoticeUrlForTracking()
        {
            var language = LocalizationManager.Instance.PreferredLanguage;
            switch (language)
            {
                case LanguageKind.fr: return LEGAL_NOTICE_FR + LEGAL_NOTICE_HTML_ID_FR;
                case LanguageKind.it: return LEGAL_NOTICE_IT + LEGAL_NOTICE_HTML_ID_IT;
                case LanguageKind.nl: return LEGAL_NOTICE_NL + LEGAL_NOTICE_HTML_ID_NL;
                case LanguageKind.ru: return LEGAL_NOTICE_RU + LEGAL_NOTICE_HTML_ID_RU;
                default: return LEGAL_NOTICE_DE + LEGAL_NOTICE_HTML_ID_DE;
            }
        }

        /// <summary>
        /// Falls back to the German terms for any language without its own case.
        /// </summary>
        public static string GetTermsOfServiceUrl()
        {
            var language = LocalizationManager.Instance.PreferredLanguage;
            switch (language)
            {
                case LanguageKind.fr: return TERMS_OF_SERVICE_FR;
                case LanguageKind.it: return TERMS_OF_SERVICE_IT;
                case LanguageKind.nl: return TERMS_OF_SERVICE_NL;
                case LanguageKind.ru: return TERMS_OF_SERVICE_RU;  
                default: return TERMS_OF_SERVICE_DE;
            }
        }

        /// <summary>
        /// Same selection pattern as the other getters, applied to the help pages.
        /// </summary>
        public static string GetHelpUrul()
        {
            var language = LocalizationManager.Instance.PreferredLanguage;
            switch (language)
            {
                case LanguageKind.fr: return HELP_FR;
                case LanguageKind.it: return HELP_IT;
                case LanguageKind.nl: return HELP_NL;
                case LanguageKind.ru: return HELP_RU;
                default: return HELP_DE;
            }
        }

        public static string GetContactUrl()
        {
            var language = LocalizationManager.Instance.PreferredLanguage;
            switch (language)
            {
                case LanguageKind.fr: return CONTACT_FR;
                case LanguageKind.it: return CONTACT_IT;
                case LanguageKind.nl: return CONTACT_NL;
                case LanguageKind.ru: return CONTACT_RU;
                default: return CONTACT_DE;
            }
        }
        
        /// <summary>
        /// Returns the single account page whatever the preferred language is.
        /// </summary>
        public static string GetOnlineAccountUrl()
        {
            return WEBSITE_USER_ACCOUNT_URL;
        }
    }
}
