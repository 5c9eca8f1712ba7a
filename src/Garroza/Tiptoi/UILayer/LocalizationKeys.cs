/*
 * Holds the string keys that name the user interface's translated texts, as public constants
 * grouped by screen, header, footer, dropdown, overlay and popup. Every member is a const string,
 * so the compiler copies each value into the code that uses it. A value is mostly its constant's
 * name in lowercase, though a few differ in wording, as noted at those lines. The type has no
 * methods, no instance data and no state, so nothing here depends on call order.
 */
namespace Garroza.Tiptoi.UILayer
{
  /// <summary>
  /// Only const members are declared, and consts are implicitly static, so callers write
  /// LocalizationKeys.NAME and a new LocalizationKeys() carries no data. Because a const value is
  /// baked into every compiled reference, changing a value here reaches another assembly only once
  /// that assembly is rebuilt against this one.
  /// </summary>
  public struct LocalizationKeys
  {
    /// <summary>
    /// Six language keys, one of them a debug entry. For each, the value is the constant name
    /// lowercased, so LANGUAGE_GERMAN yields "language_german" and LANGUAGE_DEBUG yields
    /// "language_debug".
    /// </summary>
    public const string LANGUAGE_DEBUG = "language_debug";
    public const string LANGUAGE_GERMAN = "language_german";
    public const string LANGUAGE_FRENCH = "language_french";
    public const string LANGUAGE_ITALIAN = "language_italian";
    public const string LANGUAGE_DUTCH = "language_dutch";
    public const string LANGUAGE_RUSSIAN = "language_russian";

    /// <summary>
    /// Seven navigation bar keys. The order of declaration has no effect on any value, so lines can
    /// be moved or regrouped without changing a key.
    /// </summary>
    public const string NAVIGATIONBAR_DOWNLOAD = "navigationbar_download";
    public const string NAVIGATIONBAR_CATALOG = "navigationbar_catalog";
    public const string NAVIGATIONBAR_AUDIOBOOKS = "navigationbar_audiobooks";
    public const string NAVIGATIONBAR_SETTINGS = "navigationbar_settings";
    public const string NAVIGATIONBAR_HELP = "navigationbar_help";
    public const string NAVIGATIONBAR_IMPRINT = "navigationbar_imprint";
    public const string NAVIGATIONBAR_PRIVACY = "navigationbar_privacy";

    /// <summary>
    /// Header keys for the pen state area: a default title, the connected and disconnected states,
    /// and free space.
    /// </summary>
    public const string HEADER_PENSTATE_DEFAULT_PEN_TITLE = "header_penstate_default_pen_title";
    public const string HEADER_PENSTATE_CONNECTED = "header_penstate_connected";
    public const string HEADER_PENSTATE_DISCONNECTED = "header_penstate_disconnected";
    /// <summary>
    /// The value here is "header_penstate_free_space", with an underscore that the constant name
    /// FREESPACE does not have. A search for the value derived from the name by lowercasing it
    /// would miss this entry.
    /// </summary>
    public const string HEADER_PENSTATE_FREESPACE = "header_penstate_free_space";
    /// <summary>
    /// Six user hub keys for the header, covering login, the logged-in state, shop, settings,
    /// logout and the account link.
    /// </summary>
    public const string HEADER_USERHUB_LOGIN = "header_userhub_login";
    public const string HEADER_USERHUB_LOGGED_IN = "header_userhub_logged_in";
    public const string HEADER_USERHUB_SHOP = "header_userhub_shop";
    public const string HEADER_USERHUB_SETTINGS = "header_userhub_settings";
    public const string HEADER_USERHUB_LOGOUT = "header_userhub_logout";
    public const string HEADER_USERHUB_TO_ACCOUNT = "header_userhub_to_account";
    /// <summary>
    /// The one header key for the download area, separate from the download screen keys further
    /// down.
    /// </summary>
    public const string HEADER_DOWNLOAD_CANCEL = "header_download_cancel";

    /// <summary>
    /// Footer keys. Three of the four end in _FORMAT, and their values keep that suffix, for
    /// example "footer_pen_firmware_format".
    /// </summary>
    public const string FOOTER_LEGAL_NOTICE = "footer_legal_notice";
    public const string FOOTER_PEN_SERIALNUMBER_FORMAT = "footer_pen_serialnumber_format";
    public const string FOOTER_PEN_FIRMWARE_FORMAT = "footer_pen_firmware_format";
    public const string FOOTER_MANAGER_VERSION_FORMAT = "footer_manager_version_format";

    /// <summary>
    /// Six keys for the download screen: headline, info, news headline, search suggestions, search
    /// placeholder and full search summary.
    /// </summary>
    public const string DOWNLOAD_SCREEN_HEADLINE = "download_screen_headline";
    public const string DOWNLOAD_SCREEN_INFO = "download_screen_info";
    public const string DOWNLOAD_SCREEN_NEWS_HEADLINE = "download_screen_news_headline";
    public const string DOWNLOAD_SCREEN_SEARCH_SUGGESTIONS = "download_screen_search_suggestions";
    public const string DOWNLOAD_SCREEN_SEARCH_PLACEHOLDER = "download_screen_search_placeholder";
    public const string DOWNLOAD_SCREEN_SEARCH_FULL_SUMMARY = "download_screen_search_full_summary";

    /// <summary>
    /// Each of the three screens with a search field has its own placeholder key: download, catalog
    /// and audio. Their values differ, so each screen's placeholder text can differ.
    /// </summary>
    public const string CATALOG_SCREEN_SEARCH_PLACEHOLDER = "catalog_screen_search_placeholder";

    public const string AUDIO_SCREEN_SEARCH_PLACEHOLDER = "audio_screen_search_placeholder";

    /// <summary>
    /// Dropdown keys in three sets. Sort has a label and five item texts. Age has a label, a format
    /// item and an "all" item. Series has a label and an "all" item.
    /// </summary>
    public const string DROPDOWN_SORT_LABEL = "dropdown_sort_label";
    public const string DROPDOWN_SORT_ITEM_TEXT_NEWEST = "dropdown_sort_item_text_newest";
    public const string DROPDOWN_SORT_ITEM_TEXT_BESTSELLERS = "dropdown_sort_item_text_bestsellers";
    public const string DROPDOWN_SORT_ITEM_TEXT_ALPHABETICAL = "dropdown_sort_item_text_alphabetical";
    public const string DROPDOWN_SORT_ITEM_TEXT_PRICE_ASCENDING = "dropdown_sort_item_text_price_ascending";
    public const string DROPDOWN_SORT_ITEM_TEXT_PRICE_DESCENDING = "dropdown_sort_item_text_price_descending";
    public const string DROPDOWN_AGE_LABEL = "dropdown_age_label";
    /// <summary>
    /// The age set is the only dropdown set with a _FORMAT key. The other items in it are fixed
    /// texts.
    /// </summary>
    public const string DROPDOWN_AGE_ITEM_FORMAT = "dropdown_age_item_format";
    public const string DROPDOWN_AGE_ITEM_TEXT_ALL = "dropdown_age_item_text_all";
    public const string DROPDOWN_SERIES_LABEL = "dropdown_series_label";
    public const string DROPDOWN_SERIES_ITEM_TEXT_ALL = "dropdown_series_item_text_all";

    /// <summary>
    /// Eighteen pen screen keys, running through the connected pen area, memory, file lists, tabs,
    /// licenses, item buttons, empty-list texts and two maintenance buttons.
    /// </summary>
    public const string PEN_SCREEN_CONNECTED_PEN_LABEL = "pen_screen_connected_pen_label";
    public const string PEN_SCREEN_CONNECTED_PEN_PLACEHOLDER = "pen_screen_connected_pen_placeholder";
    public const string PEN_SCREEN_MEMORY_LABEL = "pen_screen_memory_label";
    /// <summary>
    /// The constant says MEMORY_AVAILABLE, but its value reads
    /// "pen_screen_memory_free_space_format". Name and value do not match word for word here.
    /// </summary>
    public const string PEN_SCREEN_MEMORY_AVAILABLE_FORMAT = "pen_screen_memory_free_space_format";
    public const string PEN_SCREEN_PEN_FILES_HEADLINE = "pen_screen_pen_files_headline";
    public const string PEN_SCREEN_PC_FILES_HEADLINE = "pen_screen_pc_files_headline";
    public const string PEN_SCREEN_PRODUCTS_TAB = "pen_screen_products_tab";
    public const string PEN_SCREEN_AUDIOS_TAB = "pen_screen_audios_tab";
    public const string PEN_SCREEN_LICENSES_HEADLINE = "pen_screen_licenses_headline";
    /// <summary>
    /// This value and the two that follow contain the word "item", as in
    /// "pen_screen_install_item_button_text", which is not in their constant names.
    /// </summary>
    public const string PEN_SCREEN_INSTALL_BUTTON_TEXT = "pen_screen_install_item_button_text";
    public const string PEN_SCREEN_DELETE_FROM_PEN_BUTTON_TEXT = "pen_screen_delete_from_pen_item_button_text";
    public const string PEN_SCREEN_DELETE_FROM_PC_BUTTON_TEXT = "pen_screen_delete_from_pc_item_button_text";
    /// <summary>
    /// These two license keys are separate values. One is tied to content already installed, the
    /// other to a license already in use.
    /// </summary>
    public const string PEN_SCREEN_LICENSE_CONTENT_ALREADY_INSTALLED = "pen_screen_license_content_already_installed";
    public const string PEN_SCREEN_LICENSE_ALREADY_IN_USE = "pen_screen_license_already_in_use";
    /// <summary>
    /// Separate empty-state keys for the products tab and the audios tab, matching the two tab keys
    /// above.
    /// </summary>
    public const string PEN_SCREEN_NO_PRODUCTS_INSTALLED = "pen_screen_no_products_installed";
    public const string PEN_SCREEN_NO_AUDIOS_INSTALLED = "pen_screen_no_audios_installed";
    /// <summary>
    /// The last two pen screen keys are for buttons whose confirmation popups appear later:
    /// POPUP_DELETE_ALL_RECORDINGS_* and POPUP_CHECK_CORRUPTED_FILES_*.
    /// </summary>
    public const string PEN_SCREEN_DELETE_ALL_RECORDINGS_BUTTON = "pen_screen_delete_all_recordings_button";
    public const string PEN_SCREEN_CHECK_AND_DELETE_CORRUPTED_FILES_BUTTON = "pen_screen_check_and_delete_corrupted_files_button";

    /// <summary>
    /// Eight help screen keys. HELP_CALL_TO_ACTION_BUTTON has no SCREEN in its name or its value,
    /// unlike the other seven.
    /// </summary>
    public const string HELP_SCREEN_HEADLINE = "help_screen_headline";
    public const string HELP_SCREEN_DOWNLOAD_ITEM = "help_screen_download_item";
    public const string HELP_SCREEN_WIFI_PEN_HELP_ITEM = "help_screen_wifi_pen_help_item";
    public const string HELP_SCREEN_TERMS_OF_SERVICE_ITEM = "help_screen_terms_of_service_item";
    public const string HELP_SCREEN_CONTACT_ITEM = "help_screen_contact_item";
    public const string HELP_SCREEN_HELP_ITEM = "help_screen_help_item";
    public const string HELP_SCREEN_LEGAL_NOTICE_ITEM = "help_screen_legal_notice_item";
    public const string HELP_CALL_TO_ACTION_BUTTON = "help_call_to_action_button";

    /// <summary>
    /// Seventeen product detail overlay keys. The first five cover the install button in its
    /// states: install file, install audio, already installed, already downloaded and already in
    /// queue.
    /// </summary>
    public const string PRODUCT_DETAIL_OVERLAY_INSTALL_FILE_BUTTON = "product_detail_overlay_install_file_button";
    public const string PRODUCT_DETAIL_OVERLAY_INSTALL_AUDIO_BUTTON = "product_detail_overlay_install_audio_button";
    public const string PRODUCT_DETAIL_OVERLAY_ALREADY_INSTALLED_BUTTON = "product_detail_overlay_already_installed_button";
    public const string PRODUCT_DETAIL_OVERLAY_ALREADY_DOWNLOADED_BUTTON = "product_detail_overlay_already_downloaded_button";
    public const string PRODUCT_DETAIL_OVERLAY_ALREADY_IN_QUEUE_BUTTON = "product_detail_overlay_already_in_queue_button";
    public const string PRODUCT_DETAIL_OVERLAY_NEED_SUPPLEMENT = "product_detail_overlay_need_supplement";
    public const string PRODUCT_DETAIL_OVERLAY_SHOP_LINK = "product_detail_overlay_shop_link";
    /// <summary>
    /// In-stock and out-of-stock are two separate keys, not one key with a parameter.
    /// </summary>
    public const string PRODUCT_DETAIL_OVERLAY_IN_STOCK = "product_detail_overlay_in_stock";
    public const string PRODUCT_DETAIL_OVERLAY_OUT_OF_STOCK = "product_detail_overlay_out_of_stock";
    public const string PRODUCT_DETAIL_OVERLAY_TAX_INCLUDED = "product_detail_overlay_tax_included";
    /// <summary>
    /// The price format key sits next to the tax-included key. Both values keep the overlay prefix.
    /// </summary>
    public const string PRODUCT_DETAIL_OVERLAY_PRICE_FORMAT = "product_detail_overlay_price_format";
    /// <summary>
    /// Three license-status keys: owns a license, an unused license is available, and all licenses
    /// are in use.
    /// </summary>
    public const string PRODUCT_DETAIL_OVERLAY_OWNS_LICENSE = "product_detail_overlay_owns_license";
    public const string PRODUCT_DETAIL_OVERLAY_UNUSED_LICENSE_AVAILABLE = "product_detail_overlay_unused_license_available";
    public const string PRODUCT_DETAIL_OVERLAY_ALL_LICENSES_IN_USE = "product_detail_overlay_all_licenses_in_use";
    public const string PRODUCT_DETAIL_OVERLAY_AGE_TAG = "product_detail_overlay_age_tag";
    /// <summary>
    /// The play and pause keys for the audio sample form a pair, with distinct values.
    /// </summary>
    public const string PRODUCT_DETAIL_OVERLAY_AUDIO_SAMPLE_PLAY_BUTTON = "product_detail_overlay_audio_sample_play_button";
    public const string PRODUCT_DETAIL_OVERLAY_AUDIO_SAMPLE_PAUSE_BUTTON = "product_detail_overlay_audio_sample_pause_button";

    /// <summary>
    /// The first four account overlay keys: two intention texts (buy and audiobook), a register key
    /// and an email placeholder.
    /// </summary>
    public const string ACCOUNT_OVERLAY_INTENTION_BUY = "account_overlay_intention_buy";
    public const string ACCOUNT_OVERLAY_INTENTION_AUDIOBOOK = "account_overlay_intention_audiobook";
    public const string ACCOUNT_OVERLAY_REGISTER = "account_overlay_register";
    public const string ACCOUNT_OVERLAY_EMAIL_PLACEHOLDER = "account_overlay_email_placeholder";

    /// <summary>
    /// Eight keys for the welcome step of the account overlay, split between a register part and a
    /// login part. The last one is the text for not wanting an account.
    /// </summary>
    public const string ACCOUNT_OVERLAY_WELCOME_HEADLINE = "account_overlay_welcome_headline";
    public const string ACCOUNT_OVERLAY_WELCOME_SUBTITLE = "account_overlay_welcome_subtitle";
    public const string ACCOUNT_OVERLAY_WELCOME_REGISTER_NOTE = "account_overlay_welcome_register_note";
    public const string ACCOUNT_OVERLAY_WELCOME_REGISTER_BUTTON = "account_overlay_welcome_register_button";
    public const string ACCOUNT_OVERLAY_WELCOME_REGISTER_DIVIDER = "account_overlay_welcome_register_divider";
    public const string ACCOUNT_OVERLAY_WELCOME_LOGIN_NOTE = "account_overlay_welcome_login_note";
    public const string ACCOUNT_OVERLAY_WELCOME_LOGIN_BUTTON = "account_overlay_welcome_login_button";
    public const string ACCOUNT_OVERLAY_WELCOME_LOGIN_DONT_WANT_ACCOUNT = "account_overlay_welcome_login_dont_want_account";

    /// <summary>
    /// Seven keys for the login step: heading, subtitle and its button, email subheading, password
    /// placeholder, password reset and stay logged in.
    /// </summary>
    public const string ACCOUNT_OVERLAY_LOGIN_HEAD = "account_overlay_login_head";
    public const string ACCOUNT_OVERLAY_LOGIN_SUBTITLE = "account_overlay_login_subtitle";
    public const string ACCOUNT_OVERLAY_LOGIN_SUBTITLE_BUTTON = "account_overlay_login_subtitle_button";
    public const string ACCOUNT_OVERLAY_LOGIN_EMAIL_SUBHEADING = "account_overlay_login_email_subheading";
    public const string ACCOUNT_OVERLAY_LOGIN_PASSWORD_PLACEHOLDER = "account_overlay_login_password_placeholder";
    public const string ACCOUNT_OVERLAY_LOGIN_PASSWORD_RESET = "account_overlay_login_password_reset";
    public const string ACCOUNT_OVERLAY_LOGIN_STAY_LOGGED_IN = "account_overlay_login_stay_logged_in";

    public const string ACCOUNT_OVERLAY_LOGIN_ERROR_EMPTY_EMAIL = "account_overlay_login_error_empty_email";
    public const string ACCOUNT_OVERLAY_LOGIN_ERROR_EMPTY_PASSWORD = "account_overlay_login_error_empty_password";
    public const string ACCOUNT_OVERLAY_LOGIN_ERROR_INVALID_EMAIL_FORMAT = "account_overlay_login_error_invalid_email_format";
    public const string ACCOUNT_OVERLAY_LOGIN_ERROR_LOGIN_FAILED = "account_overlay_login_error_login_failed";
    public const string ACCOUNT_OVERLAY_LOGIN_ERROR_NONEXISTENT_EMAIL = "account_overlay_login_error_nonexistent_email";
    public const string ACCOUNT_OVERLAY_LOGIN_LOGIN = "account_overlay_login_login";

    /// <summary>
    /// Thirteen keys for the register step. The gender key is followed by one key for each of its
    /// two options.
    /// </summary>
    public const string ACCOUNT_OVERLAY_REGISTER_HEAD = "account_overlay_register_head";
    public const string ACCOUNT_OVERLAY_REGISTER_SUBTITLE = "account_overlay_register_subtitle";
    public const string ACCOUNT_OVERLAY_REGISTER_SUBTITLE_BUTTON = "account_overlay_register_subtitle_button";
    public const string ACCOUNT_OVERLAY_REGISTER_NEW_SUBHEADING = "account_overlay_register_new_subheading";
    public const string ACCOUNT_OVERLAY_REGISTER_CREATE_SUBHEADING = "account_overlay_register_create_subheading";
    public const string ACCOUNT_OVERLAY_REGISTER_EXPLANATION = "account_overlay_register_explanation";
    public const string ACCOUNT_OVERLAY_REGISTER_GENDER = "account_overlay_register_gender";
    public const string ACCOUNT_OVERLAY_REGISTER_GENDER_MALE = "account_overlay_register_gender_male";
    public const string ACCOUNT_OVERLAY_REGISTER_GENDER_FEMALE = "account_overlay_register_gender_female";
    public const string ACCOUNT_OVERLAY_REGISTER_PRENAME = "account_overlay_register_prename";
    public const string ACCOUNT_OVERLAY_REGISTER_SURNAME = "account_overlay_register_surname";
    /// <summary>
    /// The terms of service key and its _FORMAT variant are two distinct values. Neither replaces
    /// the other.
    /// </summary>
    public const string ACCOUNT_OVERLAY_REGISTER_TERMS_OF_SERVICE = "account_overlay_register_terms_of_service";
    public const string ACCOUNT_OVERLAY_REGISTER_TERMS_OF_SERVICE_FORMAT = "account_overlay_register_terms_of_service_format";

    /// <summary>
    /// Eight register error keys, covering the gender, name and email fields, an existing email,
    /// email format, invalid characters and terms of service. They are separate from the login
    /// errors above, even where the wording of the error is close.
    /// </summary>
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_GENDER = "account_overlay_register_error_gender";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_PRENAME = "account_overlay_register_error_prename";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_SURNAME = "account_overlay_register_error_surname";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_EMAIL = "account_overlay_register_error_email";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_EMAIL_ALREADY_EXISTS = "account_overlay_register_error_email_already_exists";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_EMAIL_FORMAT_INVALID = "account_overlay_register_error_email_format_invalid";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_INVALID_CHARACTERS = "account_overlay_register_error_invalid_characters";
    public const string ACCOUNT_OVERLAY_REGISTER_ERROR_TERMS_OF_SERVICE = "account_overlay_register_error_terms_of_service";

    /// <summary>
    /// Newsletter step of the account overlay: a heading, a body in _FORMAT form, and additional
    /// info. A separate newsletter info popup appears later under POPUP_NEWSLETTER_INFO_*.
    /// </summary>
    public const string ACCOUNT_OVERLAY_NEWSLETTER_HEAD = "account_overlay_newsletter_head";
    public const string ACCOUNT_OVERLAY_NEWSLETTER_BODY_FORMAT = "account_overlay_newsletter_body_format";
    public const string ACCOUNT_OVERLAY_NEWSLETTER_ADDITIONAL_INFO = "account_overlay_newsletter_additional_info";

    /// <summary>
    /// Ten settings overlay keys: a heading, labels for updates, language and data usage, three
    /// automatic-update or install toggles, a language description, a dropdown label and a tracking
    /// toggle.
    /// </summary>
    public const string SETTINGS_OVERLAY_HEAD = "settings_overlay_head";
    public const string SETTINGS_OVERLAY_UPDATES_LABEL = "settings_overlay_updates_label";
    public const string SETTINGS_OVERLAY_LANGUAGE_LABEL = "settings_overlay_language_label";
    /// <summary>
    /// The name and the value both spell "firmwarve" the same way, so a text search for that
    /// spelling finds both.
    /// </summary>
    public const string SETTINGS_OVERLAY_AUTOMATIC_FIRMWARVE_UPDATE_TOGGLE = "settings_overlay_automatic_firmwarve_update_toggle";
    public const string SETTINGS_OVERLAY_AUTOMATIC_PRODUCT_UPDATE_TOGGLE = "settings_overlay_automatic_product_update_toggle";
    public const string SETTINGS_OVERLAY_AUTOMATIC_PRODUCT_INSTALL_TOGGLE = "settings_overlay_automatic_product_install_toggle";
    public const string SETTINGS_OVERLAY_LANGUAGE_DESCRIPTION = "settings_overlay_language_description";
    public const string SETTINGS_OVERLAY_LANGUAGE_DROPDOWN_LABEL = "settings_overlay_language_dropdown_label";
    public const string SETTINGS_OVERLAY_DATA_USAGE_LABEL = "settings_overlay_data_usage_label";
    public const string SETTINGS_OVERLAY_TRACKING_ENABLED_TOGGLE = "settings_overlay_tracking_enabled_toggle";

    /// <summary>
    /// Five tutorial prompt keys: headline, welcome message, question, and a start and a skip
    /// button.
    /// </summary>
    public const string TUTORIAL_PROMPT_OVERLAY_HEADLINE = "tutorial_prompt_overlay_headline";
    public const string TUTORIAL_PROMPT_OVERLAY_WELCOME_MESSAGE = "tutorial_prompt_overlay_welcome_message";
    public const string TUTORIAL_PROMPT_OVERLAY_TUTORIAL_QUESTION = "tutorial_prompt_overlay_tutorial_question";
    public const string TUTORIAL_PROMPT_OVERLAY_START_TUTORIAL_BUTTON = "tutorial_prompt_overlay_start_tutorial_button";
    public const string TUTORIAL_PROMPT_OVERLAY_SKIP_TUTORIAL_BUTTON = "tutorial_prompt_overlay_skip_tutorial_button";

    /// <summary>
    /// Five wifi pen prompt keys. A plain message and a tutorial message sit side by side before
    /// the accept and decline buttons.
    /// </summary>
    public const string WIFI_PEN_PROMPT_OVERLAY_HEADLINE = "wifi_pen_prompt_overlay_headline";
    public const string WIFI_PEN_PROMPT_OVERLAY_MESSAGE = "wifi_pen_prompt_overlay_message";
    public const string WIFI_PEN_PROMPT_OVERLAY_TUTORIAL_MESSAGE = "wifi_pen_prompt_overlay_tutorial_message";
    public const string WIFI_PEN_PROMPT_OVERLAY_ACCEPT_BUTTON = "wifi_pen_prompt_overlay_accept_button";
    public const string WIFI_PEN_PROMPT_OVERLAY_DECLINE_BUTTON = "wifi_pen_prompt_overlay_decline_button";

    /// <summary>
    /// Eleven product category keys, with ALL first. The values use the category word run together,
    /// such as "product_category_adventcalendars" and "product_category_startersets".
    /// </summary>
    public const string PRODUCT_CATEGORY_ALL = "product_category_all";
    public const string PRODUCT_CATEGORY_BOOKS = "product_category_books";
    public const string PRODUCT_CATEGORY_GAMES = "product_category_games";
    public const string PRODUCT_CATEGORY_PUZZLES = "product_category_puzzles";
    public const string PRODUCT_CATEGORY_GAMEWORLDS = "product_category_gameworlds";
    public const string PRODUCT_CATEGORY_TOKENS = "product_category_tokens";
    public const string PRODUCT_CATEGORY_ADVENTCALENDARS = "product_category_adventcalendars";
    public const string PRODUCT_CATEGORY_GLOBES = "product_category_globes";
    public const string PRODUCT_CATEGORY_CREATE = "product_category_create";
    public const string PRODUCT_CATEGORY_STARTERSETS = "product_category_startersets";
    public const string PRODUCT_CATEGORY_STICKERS = "product_category_stickers";

    /// <summary>
    /// Three audio category keys, kept apart from the product categories by the
    /// "product_audio_category_" prefix.
    /// </summary>
    public const string PRODUCT_AUDIO_CATEGORY_AUDIOBOOKS = "product_audio_category_audiobooks";
    public const string PRODUCT_AUDIO_CATEGORY_SONGS = "product_audio_category_songs";
    public const string PRODUCT_AUDIO_CATEGORY_BOUGHT = "product_audio_category_bought";

    /// <summary>
    /// Three bootup language keys: head, message and ok. These are the only keys with the "bootup_"
    /// prefix outside the error popups.
    /// </summary>
    public const string BOOTUP_LANGUAGE_HEAD = "bootup_language_head";
    public const string BOOTUP_LANGUAGE_MESSAGE = "bootup_language_message";
    public const string BOOTUP_LANGUAGE_OK = "bootup_language_ok";
    /// <summary>
    /// The popup keys begin here. Most popups have a HEAD and a MESSAGE key plus button keys named
    /// CONFIRM/DENY, YES/NO, ACCEPT/DECLINE or a single BUTTON. The manager-language popup and the
    /// manager-and-pen-language popup each take a CONFIRM/DENY pair.
    /// </summary>
    public const string POPUP_SWITCH_MANAGER_LANGUAGE_HEAD = "popup_switch_manager_language_head";
    public const string POPUP_SWITCH_MANAGER_LANGUAGE_MESSAGE = "popup_switch_manager_language_message";
    public const string POPUP_SWITCH_MANAGER_LANGUAGE_BUTTON_CONFIRM = "popup_switch_manager_language_button_confirm";
    public const string POPUP_SWITCH_MANAGER_LANGUAGE_BUTTON_DENY = "popup_switch_manager_language_button_deny";
    public const string POPUP_SWITCH_MANAGER_AND_PEN_LANGUAGE_HEAD = "popup_switch_manager_and_pen_language_head";
    public const string POPUP_SWITCH_MANAGER_AND_PEN_LANGUAGE_MESSAGE = "popup_switch_manager_and_pen_language_message";
    public const string POPUP_SWITCH_MANAGER_AND_PEN_LANGUAGE_BUTTON_CONFIRM = "popup_switch_manager_and_pen_language_button_confirm";
    public const string POPUP_SWITCH_MANAGER_AND_PEN_LANGUAGE_BUTTON_DENY = "popup_switch_manager_and_pen_language_button_deny";
    /// <summary>
    /// The unsupported-language popup has a single button key, while the popup after it has three
    /// numbered buttons.
    /// </summary>
    public const string POPUP_PEN_DOES_NOT_SUPPORT_LANGUAGE_SWITCH_HEAD = "popup_pen_does_not_support_language_switch_head";
    public const string POPUP_PEN_DOES_NOT_SUPPORT_LANGUAGE_SWITCH_MESSAGE = "popup_pen_does_not_support_language_switch_message";
    public const string POPUP_PEN_DOES_NOT_SUPPORT_LANGUAGE_SWITCH_BUTTON = "popup_pen_does_not_support_language_switch_button";
    public const string POPUP_PEN_CONNECTED_MANAGER_RUNS_SUPPORTED_LANGUAGE_HEAD = "popup_pen_connected_manager_runs_supported_language_head";
    public const string POPUP_PEN_CONNECTED_MANAGER_RUNS_SUPPORTED_LANGUAGE_MESSAGE = "popup_pen_connected_manager_runs_supported_language_message";
    /// <summary>
    /// The buttons are numbered 1 to 3 instead of being named, so the value names no action:
    /// "popup_pen_connected_manager_runs_supported_language_button_1".
    /// </summary>
    public const string POPUP_PEN_CONNECTED_MANAGER_RUNS_SUPPORTED_LANGUAGE_BUTTON_1 = "popup_pen_connected_manager_runs_supported_language_button_1";
    public const string POPUP_PEN_CONNECTED_MANAGER_RUNS_SUPPORTED_LANGUAGE_BUTTON_2 = "popup_pen_connected_manager_runs_supported_language_button_2";
    public const string POPUP_PEN_CONNECTED_MANAGER_RUNS_SUPPORTED_LANGUAGE_BUTTON_3 = "popup_pen_connected_manager_runs_supported_language_button_3";
    public const string POPUP_MANAGER_WILL_SWITCH_LANGUAGE_HEAD = "popup_manager_will_switch_language_head";
    public const string POPUP_MANAGER_WILL_SWITCH_LANGUAGE_MESSAGE = "popup_manager_will_switch_language_message";
    public const string POPUP_MANAGER_WILL_SWITCH_LANGUAGE_BUTTON = "popup_manager_will_switch_language_button";
    public const string POPUP_PEN_WILL_BE_INITIALIZED_HEAD = "popup_pen_will_be_initialized_head";
    public const string POPUP_PEN_WILL_BE_INITIALIZED_MESSAGE = "popup_pen_will_be_initialized_message";
    public const string POPUP_PEN_WILL_BE_INITIALIZED_BUTTON_CONFIRM = "popup_pen_will_be_initialized_button_confirm";
    public const string POPUP_PEN_WILL_BE_INITIALIZED_BUTTON_DENY = "popup_pen_will_be_initialized_button_deny";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_PEN_LANGUAGE_HEAD = "popup_manager_must_switch_to_pen_language_head";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_PEN_LANGUAGE_MESSAGE = "popup_manager_must_switch_to_pen_language_message";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_PEN_LANGUAGE_BUTTON_CONFIRM = "popup_manager_must_switch_to_pen_language_button_confirm";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_PEN_LANGUAGE_BUTTON_DENY = "popup_manager_must_switch_to_pen_language_button_deny";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_SUPPORTED_LANGUAGE_HEAD = "popup_manager_must_switch_to_supported_language_head";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_SUPPORTED_LANGUAGE_MESSAGE = "popup_manager_must_switch_to_supported_language_message";
    public const string POPUP_MANAGER_MUST_SWITCH_TO_SUPPORTED_LANGUAGE_BUTTON = "popup_manager_must_switch_to_supported_language_button";
    /// <summary>
    /// Three progress popups, for pen initializing, pen language changing and manager language
    /// changing. Each has only a HEAD and a MESSAGE key, with no button key.
    /// </summary>
    public const string POPUP_PEN_IS_INITIALIZING_HEAD = "popup_pen_is_initializing_head";
    public const string POPUP_PEN_IS_INITIALIZING_MESSAGE = "popup_pen_is_initializing_message";
    public const string POPUP_PEN_LANGUAGE_IS_CHANGING_HEAD = "popup_pen_language_is_changing_head";
    public const string POPUP_PEN_LANGUAGE_IS_CHANGING_MESSAGE = "popup_pen_language_is_changing_message";
    public const string POPUP_MANAGER_LANGUAGE_IS_CHANGING_HEAD = "popup_manager_language_is_changing_head";
    public const string POPUP_MANAGER_LANGUAGE_IS_CHANGING_MESSAGE = "popup_manager_language_is_changing_message";
    public const string POPUP_PEN_INITIALIZATION_COMPLETED_HEAD = "popup_pen_initialization_completed_head";
    public const string POPUP_PEN_INITIALIZATION_COMPLETED_MESSAGE = "popup_pen_initialization_completed_message";
    /// <summary>
    /// Name and value both spell "lanuguage", so the pen language change completion keys will not
    /// turn up in a search for "language_change_completed".
    /// </summary>
    public const string POPUP_PEN_LANUGUAGE_CHANGE_COMPLETED_HEAD = "popup_pen_lanuguage_change_completed_head";
    public const string POPUP_PEN_LANUGUAGE_CHANGE_COMPLETED_MESSAGE = "popup_pen_lanuguage_change_completed_message";
    /// <summary>
    /// A singular and a plural key for the picture list. The choice between them is made outside
    /// this file.
    /// </summary>
    public const string POPUP_PICTURE_LIST_MORE_SINGULAR = "popup_picture_list_more_singular";
    public const string POPUP_PICTURE_LIST_MORE_PLURAL = "popup_picture_list_more_plural";
    /// <summary>
    /// Busy-state popups for taking ownership of the pen and for user login and registration. Only
    /// the register success popup among them has a button key.
    /// </summary>
    public const string POPUP_PEN_TAKING_OWNERSHIP_HEAD = "popup_pen_taking_ownership_head";
    public const string POPUP_PEN_TAKING_OWNERSHIP_MESSAGE = "popup_pen_taking_ownership_message";
    public const string POPUP_USER_LOGGING_IN_HEAD = "popup_user_logging_in_head";
    public const string POPUP_USER_LOGGING_IN_MESSAGE = "popup_user_logging_in_message";
    public const string POPUP_USER_REGISTER_HEAD = "popup_user_register_head";
    public const string POPUP_USER_REGISTER_MESSAGE = "popup_user_register_message";
    public const string POPUP_USER_REGISTER_SUCCESS_HEAD = "popup_user_register_success_head";
    public const string POPUP_USER_REGISTER_SUCCESS_MESSAGE = "popup_user_register_success_message";
    public const string POPUP_USER_REGISTER_SUCCESS_BUTTON = "popup_user_register_success_button";
    /// <summary>
    /// Disconnect popups exist in two variants, on cancel and on error, and each has only HEAD and
    /// MESSAGE.
    /// </summary>
    public const string POPUP_DISCONNECT_PEN_ON_CANCEL_HEAD = "popup_disconnect_pen_on_cancel_head";
    public const string POPUP_DISCONNECT_PEN_ON_CANCEL_MESSAGE = "popup_disconnect_pen_on_cancel_message";
    public const string POPUP_DISCONNECT_PEN_ON_ERROR_HEAD = "popup_disconnect_pen_on_error_head";
    public const string POPUP_DISCONNECT_PEN_ON_ERROR_MESSAGE = "popup_disconnect_pen_on_error_message";
    public const string POPUP_CHECK_PEN_OWNERSHIP_HEAD = "popup_check_pen_ownership_head";
    public const string POPUP_CHECK_PEN_OWNERSHIP_MESSAGE = "popup_check_pen_ownership_message";
    /// <summary>
    /// Pen firmware update flow: a question with YES/NO, an updating popup, and a completion popup.
    /// The last two have no button keys.
    /// </summary>
    public const string POPUP_PEN_UPDATE_FIRMWARE_HEAD = "popup_pen_update_firmware_head";
    public const string POPUP_PEN_UPDATE_FIRMWARE_MESSAGE = "popup_pen_update_firmware_message";
    public const string POPUP_PEN_UPDATE_FIRMWARE_BUTTON_YES = "popup_pen_update_firmware_button_yes";
    public const string POPUP_PEN_UPDATE_FIRMWARE_BUTTON_NO = "popup_pen_update_firmware_button_no";
    public const string POPUP_PEN_FIRMWARE_IS_UPDATING_HEAD = "popup_pen_firmware_is_updating_head";
    public const string POPUP_PEN_FIRMWARE_IS_UPDATING_MESSAGE = "popup_pen_firmware_is_updating_message";
    public const string POPUP_PEN_FIRMWARE_UPDATE_IS_COMPLETE_HEAD = "popup_pen_firmware_update_is_complete_head";
    public const string POPUP_PEN_FIRMWARE_UPDATE_IS_COMPLETE_MESSAGE = "popup_pen_firmware_update_is_complete_message";
    /// <summary>
    /// Two parallel ownership popups, one without audio and one with audio. Each has its own HEAD,
    /// MESSAGE, YES and NO keys with distinct values.
    /// </summary>
    public const string POPUP_PEN_TAKE_OWNERSHIP_NO_AUDIO_HEAD = "popup_pen_take_ownership_no_audio_head";
    public const string POPUP_PEN_TAKE_OWNERSHIP_NO_AUDIO_MESSAGE = "popup_pen_take_ownership_no_audio_message";
    public const string POPUP_PEN_TAKE_OWNERSHIP_NO_AUDIO_BUTTON_YES = "popup_pen_take_ownership_no_audio_button_yes";
    public const string POPUP_PEN_TAKE_OWNERSHIP_NO_AUDIO_BUTTON_NO = "popup_pen_take_ownership_no_audio_button_no";
    public const string POPUP_PEN_TAKE_OWNERSHIP_AUDIO_HEAD = "popup_pen_take_ownership_audio_head";
    public const string POPUP_PEN_TAKE_OWNERSHIP_AUDIO_MESSAGE = "popup_pen_take_ownership_audio_message";
    public const string POPUP_PEN_TAKE_OWNERSHIP_AUDIO_BUTTON_YES = "popup_pen_take_ownership_audio_button_yes";
    public const string POPUP_PEN_TAKE_OWNERSHIP_AUDIO_BUTTON_NO = "popup_pen_take_ownership_audio_button_no";
    /// <summary>
    /// The install-local-products popup is one of five popups with a TOGGLE key. The others are
    /// update pen products, installations completed, eject pen complete and the PC download error.
    /// </summary>
    public const string POPUP_PEN_INSTALL_LOCAL_PRODUCTS_HEAD = "popup_pen_install_local_products_head";
    public const string POPUP_PEN_INSTALL_LOCAL_PRODUCTS_MESSAGE = "popup_pen_install_local_products_message";
    public const string POPUP_PEN_INSTALL_LOCAL_PRODUCTS_BUTTON_YES = "popup_pen_install_local_products_button_yes";
    public const string POPUP_PEN_INSTALL_LOCAL_PRODUCTS_BUTTON_NO = "popup_pen_install_local_products_button_no";
    public const string POPUP_PEN_INSTALL_LOCAL_PRODUCTS_TOGGLE_AUTO_INSTALL = "popup_pen_install_local_products_toggle_auto_install";
    /// <summary>
    /// Popups about work that is still running: uninstalling audio, quitting during an install or
    /// while the pen is busy, and waiting for shutdown. Only the quit-while-installing popup has
    /// CONFIRM/DENY keys.
    /// </summary>
    public const string POPUP_PEN_UNINSTALL_AUDIO_BUSY_HEAD = "popup_pen_uninstall_audio_busy_head";
    public const string POPUP_PEN_UNINSTALL_AUDIO_BUSY_MESSAGE = "popup_pen_uninstall_audio_busy_message";
    public const string POPUP_QUIT_WHILE_INSTALLING_HEAD = "popup_quit_while_installing_head";
    public const string POPUP_QUIT_WHILE_INSTALLING_MESSAGE = "popup_quit_while_installing_message";
    public const string POPUP_QUIT_WHILE_INSTALLING_CONFIRM = "popup_quit_while_installing_confirm";
    public const string POPUP_QUIT_WHILE_INSTALLING_DENY = "popup_quit_while_installing_deny";
    public const string POPUP_QUIT_WHILE_PEN_BUSY_HEAD = "popup_quit_while_pen_busy_head";
    public const string POPUP_QUIT_WHILE_PEN_BUSY_MESSAGE = "popup_quit_while_pen_busy_message";
    public const string POPUP_WAIT_FOR_SHUTTING_DOWN_HEAD = "popup_wait_for_shutting_down_head";
    public const string POPUP_WAIT_FOR_SHUTTING_DOWN_MESSAGE = "popup_wait_for_shutting_down_message";
    /// <summary>
    /// The pen configuration and audio screen auto-close popups each have HEAD, MESSAGE and one
    /// BUTTON key.
    /// </summary>
    public const string POPUP_PEN_CONFIGURATION_AUTO_CLOSE_HEAD = "popup_pen_configuration_auto_close_head";
    public const string POPUP_PEN_CONFIGURATION_AUTO_CLOSE_MESSAGE = "popup_pen_configuration_auto_close_message";
    public const string POPUP_PEN_CONFIGURATION_AUTO_CLOSE_BUTTON = "popup_pen_configuration_auto_close_button";
    public const string POPUP_AUDIO_SCREEN_AUTO_CLOSE_HEAD = "popup_audio_screen_auto_close_head";
    public const string POPUP_AUDIO_SCREEN_AUTO_CLOSE_MESSAGE = "popup_audio_screen_auto_close_message";
    public const string POPUP_AUDIO_SCREEN_AUTO_CLOSE_BUTTON = "popup_audio_screen_auto_close_button";
    /// <summary>
    /// Popup for a busy license load, with HEAD and MESSAGE only, followed by forbidden-screen
    /// popups for the catalog and audio screens, each with one button.
    /// </summary>
    public const string POPUP_USER_LOAD_LICENSES_BUSY_HEAD = "popup_user_load_licenses_busy_head";
    public const string POPUP_USER_LOAD_LICENSES_BUSY_MESSAGE = "popup_user_load_licenses_busy_message";
    public const string POPUP_CATALOG_SCREEN_FORBIDDEN_HEAD = "popup_catalog_screen_forbidden_head";
    public const string POPUP_CATALOG_SCREEN_FORBIDDEN_MESSAGE = "popup_catalog_screen_forbidden_message";
    public const string POPUP_CATALOG_SCREEN_FORBIDDEN_BUTTON = "popup_catalog_screen_forbidden_button";
    public const string POPUP_AUDIO_SCREEN_FORBIDDEN_HEAD = "popup_audio_screen_forbidden_head";
    public const string POPUP_AUDIO_SCREEN_FORBIDDEN_MESSAGE = "popup_audio_screen_forbidden_message";
    public const string POPUP_AUDIO_SCREEN_FORBIDDEN_BUTTON = "popup_audio_screen_forbidden_button";
    /// <summary>
    /// Confirmation popups for cancelling installations and updating pen products. Update pen
    /// products adds a TOGGLE key to its ACCEPT/DENY pair.
    /// </summary>
    public const string POPUP_INSTALLATIONS_WILL_CANCEL_HEAD = "popup_installations_will_cancel_head";
    public const string POPUP_INSTALLATIONS_WILL_CANCEL_MESSAGE = "popup_installations_will_cancel_message";
    public const string POPUP_INSTALLATIONS_WILL_CANCEL_CONFIRM = "popup_installations_will_cancel_confirm";
    public const string POPUP_INSTALLATIONS_WILL_CANCEL_DENY = "popup_installations_will_cancel_deny";
    public const string POPUP_UPDATE_PEN_PRODUCTS_HEAD = "popup_update_pen_products_head";
    public const string POPUP_UPDATE_PEN_PRODUCTS_MESSAGE = "popup_update_pen_products_message";
    public const string POPUP_UPDATE_PEN_PRODUCTS_ACCEPT = "popup_update_pen_products_accept";
    public const string POPUP_UPDATE_PEN_PRODUCTS_DENY = "popup_update_pen_products_deny";
    public const string POPUP_UPDATE_PEN_PRODUCTS_TOGGLE = "popup_update_pen_products_toggle";
    /// <summary>
    /// Manager update popups in four stages: update available and update required, each with
    /// ACCEPT/DECLINE, then download progress with no button, then download complete with a single
    /// CONFIRM.
    /// </summary>
    public const string POPUP_MANAGER_UPDATE_AVAILABLE_HEAD = "popup_manager_update_available_head";
    public const string POPUP_MANAGER_UPDATE_AVAILABLE_MESSAGE = "popup_manager_update_available_message";
    public const string POPUP_MANAGER_UPDATE_AVAILABLE_ACCEPT = "popup_manager_update_available_accept";
    public const string POPUP_MANAGER_UPDATE_AVAILABLE_DECLINE = "popup_manager_update_available_decline";
    public const string POPUP_MANAGER_UPDATE_REQUIRED_HEAD = "popup_manager_update_required_head";
    public const string POPUP_MANAGER_UPDATE_REQUIRED_MESSAGE = "popup_manager_update_required_message";
    public const string POPUP_MANAGER_UPDATE_REQUIRED_ACCEPT = "popup_manager_update_required_accept";
    public const string POPUP_MANAGER_UPDATE_REQUIRED_DECLINE = "popup_manager_update_required_decline";
    public const string POPUP_MANAGER_UPDATE_DOWNLOAD_PROGRESS_HEAD = "popup_manager_update_download_progress_head";
    public const string POPUP_MANAGER_UPDATE_DOWNLOAD_PROGRESS_MESSAGE = "popup_manager_update_download_progress_message";
    public const string POPUP_MANAGER_UPDATE_DOWNLOAD_COMPLETE_HEAD = "popup_manager_update_download_complete_head";
    public const string POPUP_MANAGER_UPDATE_DOWNLOAD_COMPLETE_MESSAGE = "popup_manager_update_download_complete_message";
    public const string POPUP_MANAGER_UPDATE_DOWNLOAD_COMPLETE_CONFIRM = "popup_manager_update_download_complete_confirm";
    /// <summary>
    /// The newsletter info popup has its own privacy policy key, separate from the tracking popup's
    /// POPUP_TRACKING_PRIVACY_POLICY. The two values differ.
    /// </summary>
    public const string POPUP_NEWSLETTER_INFO_HEAD = "popup_newsletter_info_head";
    public const string POPUP_NEWSLETTER_INFO_MESSAGE_FORMAT = "popup_newsletter_info_message_format";
    public const string POPUP_NEWSLETTER_INFO_PRIVACY_POLICY = "popup_newsletter_info_privacy_policy";
    public const string POPUP_NEWSLETTER_INFO_BUTTON = "popup_newsletter_info_button";
    /// <summary>
    /// Popups for logging out while audio installs, a reminder to connect the pen, and deleting all
    /// recordings. The last one uses CONFIRM/DECLINE instead of CONFIRM/DENY.
    /// </summary>
    public const string POPUP_LOGOUT_WHILE_INSTALLING_AUDIO_HEAD = "popup_logout_while_installing_audio_head";
    public const string POPUP_LOGOUT_WHILE_INSTALLING_AUDIO_MESSAGE = "popup_logout_while_installing_audio_message";
    public const string POPUP_LOGOUT_WHILE_INSTALLING_AUDIO_ACCEPT = "popup_logout_while_installing_audio_accept";
    public const string POPUP_LOGOUT_WHILE_INSTALLING_AUDIO_DECLINE = "popup_logout_while_installing_audio_decline";
    public const string POPUP_CONNECT_PEN_REMINDER_HEAD = "popup_connect_pen_reminder_head";
    public const string POPUP_CONNECT_PEN_REMINDER_MESSAGE = "popup_connect_pen_reminder_message";
    public const string POPUP_CONNECT_PEN_REMINDER_BUTTON = "popup_connect_pen_reminder_button";
    public const string POPUP_DELETE_ALL_RECORDINGS_HEAD = "popup_delete_all_recordings_head";
    public const string POPUP_DELETE_ALL_RECORDINGS_MESSAGE = "popup_delete_all_recordings_message";
    public const string POPUP_DELETE_ALL_RECORDINGS_CONFIRM = "popup_delete_all_recordings_confirm";
    public const string POPUP_DELETE_ALL_RECORDINGS_DECLINE = "popup_delete_all_recordings_decline";
    /// <summary>
    /// The install-create and shop-create popups share one layout: HEAD, MESSAGE, CONFIRM and
    /// DECLINE.
    /// </summary>
    public const string POPUP_INSTALL_CREATE_HEAD = "popup_install_create_head";
    public const string POPUP_INSTALL_CREATE_MESSAGE = "popup_install_create_message";
    public const string POPUP_INSTALL_CREATE_CONFIRM = "popup_install_create_confirm";
    public const string POPUP_INSTALL_CREATE_DECLINE = "popup_install_create_decline";
    public const string POPUP_SHOP_CREATE_HEAD = "popup_shop_create_head";
    public const string POPUP_SHOP_CREATE_MESSAGE = "popup_shop_create_message";
    public const string POPUP_SHOP_CREATE_CONFIRM = "popup_shop_create_confirm";
    public const string POPUP_SHOP_CREATE_DECLINE = "popup_shop_create_decline";
    public const string POPUP_INSTALLATIONS_COMPLETED_HEAD = "popup_installs_completed_head";
    public const string POPUP_INSTALLATIONS_COMPLETED_MESSAGE = "popup_installs_completed_message";
    public const string POPUP_INSTALLATIONS_COMPLETED_BUTTON = "popup_installs_completed_button";
    public const string POPUP_INSTALLATIONS_COMPLETED_TOGGLE = "popup_installations_completed_toggle";
    /// <summary>
    /// Password reset flow in three popups: a request with CONFIRM/DECLINE, a completion with
    /// CONFIRM, and a busy popup with HEAD and MESSAGE only.
    /// </summary>
    public const string POPUP_RESET_PASSWORD_HEAD = "popup_reset_password_head";
    public const string POPUP_RESET_PASSWORD_MESSAGE = "popup_reset_password_message";
    public const string POPUP_RESET_PASSWORD_CONFIRM = "popup_reset_password_confirm";
    public const string POPUP_RESET_PASSWORD_DECLINE = "popup_reset_password_decline";
    public const string POPUP_RESET_PASSWORD_COMPLETE_HEAD = "popup_reset_password_complete_head";
    public const string POPUP_RESET_PASSWORD_COMPLETE_MESSAGE = "popup_reset_password_complete_message";
    public const string POPUP_RESET_PASSWORD_COMPLETE_CONFIRM = "popup_reset_password_complete_confirm";
    public const string POPUP_RESET_PASSWORD_BUSY_HEAD = "popup_reset_password_busy_head";
    public const string POPUP_RESET_PASSWORD_BUSY_MESSAGE = "popup_reset_password_busy_message";
    /// <summary>
    /// Eject pen flow: busy, complete and error popups. Only the complete popup has a TOGGLE next
    /// to its button.
    /// </summary>
    public const string POPUP_EJECT_PEN_BUSY_HEAD = "popup_eject_pen_busy_head";
    public const string POPUP_EJECT_PEN_BUSY_MESSAGE = "popup_eject_pen_busy_message";
    public const string POPUP_EJECT_PEN_COMPLETE_HEAD = "popup_eject_pen_complete_head";
    public const string POPUP_EJECT_PEN_COMPLETE_MESSAGE = "popup_eject_pen_complete_message";
    public const string POPUP_EJECT_PEN_COMPLETE_BUTTON = "popup_eject_pen_complete_button";
    public const string POPUP_EJECT_PEN_COMPLETE_TOGGLE = "popup_eject_pen_complete_toggle";
    public const string POPUP_EJECT_PEN_ERROR_HEAD = "popup_eject_pen_error_head";
    public const string POPUP_EJECT_PEN_ERROR_MESSAGE = "popup_eject_pen_error_message";
    public const string POPUP_EJECT_PEN_ERROR_BUTTON = "popup_eject_pen_error_button";
    /// <summary>
    /// The tracking consent popup has CONFIRM and DECLINE button keys plus its own privacy policy
    /// key.
    /// </summary>
    public const string POPUP_TRACKING_HEADLINE = "popup_tracking_headline";
    public const string POPUP_TRACKING_MESSAGE = "popup_tracking_message";
    public const string POPUP_TRACKING_CONFIRM_BUTTON = "popup_tracking_confirm_button";
    public const string POPUP_TRACKING_DECLINE_BUTTON = "popup_tracking_decline_button";
    public const string POPUP_TRACKING_PRIVACY_POLICY = "popup_tracking_privacy_policy";
    /// <summary>
    /// Error popups. Most have HEAD, MESSAGE and BUTTON. The exceptions are PC download, which adds
    /// a TOGGLE, and needs-login, which has CONFIRM/DECLINE instead of a single button.
    /// </summary>
    public const string POPUP_ERROR_COMMON_HEAD = "popup_error_common_head";
    public const string POPUP_ERROR_COMMON_MESSAGE = "popup_error_common_message";
    public const string POPUP_ERROR_COMMON_BUTTON = "popup_error_common_button";
    public const string POPUP_ERROR_TIMEOUT_HEAD = "popup_error_timeout_head";
    public const string POPUP_ERROR_TIMEOUT_MESSAGE = "popup_error_timeout_message";
    public const string POPUP_ERROR_TIMEOUT_BUTTON = "popup_error_timeout_button";
    /// <summary>
    /// No-internet errors come in a bootup and a runtime variant with separate values, so the two
    /// cases can show different texts.
    /// </summary>
    public const string POPUP_ERROR_BOOTUP_NO_INTERNET_HEAD = "popup_error_bootup_no_internet_head";
    public const string POPUP_ERROR_BOOTUP_NO_INTERNET_MESSAGE = "popup_error_bootup_no_internet_message";
    public const string POPUP_ERROR_BOOTUP_NO_INTERNET_BUTTON = "popup_error_bootup_no_internet_button";
    public const string POPUP_ERROR_RUNTIME_NO_INTERNET_HEAD = "popup_error_runtime_no_internet_head";
    public const string POPUP_ERROR_RUNTIME_NO_INTERNET_MESSAGE = "popup_error_runtime_no_internet_message";
    public const string POPUP_ERROR_RUNTIME_NO_INTERNET_BUTTON = "popup_error_runtime_no_internet_button";
    public const string POPUP_ERROR_PC_DOWNLOAD_HEAD = "popup_error_pc_download_head";
    public const string POPUP_ERROR_PC_DOWNLOAD_MESSAGE = "popup_error_pc_download_message";
    public const string POPUP_ERROR_PC_DOWNLOAD_BUTTON = "popup_error_pc_download_button";
    public const string POPUP_ERROR_PC_DOWNLOAD_TOGGLE = "popup_error_pc_download_toggle";
    public const string POPUP_ERROR_PEN_FULL_HEAD = "popup_error_pen_full_head";
    public const string POPUP_ERROR_PEN_FULL_MESSAGE = "popup_error_pen_full_message";
    public const string POPUP_ERROR_PEN_FULL_BUTTON = "popup_error_pen_full_button";
    public const string POPUP_ERROR_PEN_CONNECTION_HEAD = "popup_error_pen_connection_head";
    public const string POPUP_ERROR_PEN_CONNECTION_MESSAGE = "popup_error_pen_connection_message";
    public const string POPUP_ERROR_PEN_CONNECTION_BUTTON = "popup_error_pen_connection_button";
    public const string POPUP_ERROR_HTTP_HEAD = "popup_error_http_head";
    public const string POPUP_ERROR_HTTP_MESSAGE = "popup_error_http_message";
    public const string POPUP_ERROR_HTTP_BUTTON = "popup_error_http_button";
    /// <summary>
    /// Token expired, needs login and webview session errors each have their own keys. Needs login
    /// is the only error popup here with two buttons.
    /// </summary>
    public const string POPUP_ERROR_TOKEN_EXPIRED_HEAD = "popup_error_token_expired_head";
    public const string POPUP_ERROR_TOKEN_EXPIRED_MESSAGE = "popup_error_token_expired_message";
    public const string POPUP_ERROR_TOKEN_EXPIRED_BUTTON = "popup_error_token_expired_button";
    public const string POPUP_ERROR_NEEDS_LOGIN_HEAD = "popup_error_needs_login_head";
    public const string POPUP_ERROR_NEEDS_LOGIN_MESSAGE = "popup_error_needs_login_message";
    public const string POPUP_ERROR_NEEDS_LOGIN_CONFIRM = "popup_error_needs_login_confirm";
    public const string POPUP_ERROR_NEEDS_LOGIN_DECLINE = "popup_error_needs_login_decline";
    public const string POPUP_ERROR_WEBVIEW_SESSION_HEAD = "popup_error_webview_session_head";
    public const string POPUP_ERROR_WEBVIEW_SESSION_MESSAGE = "popup_error_webview_session_message";
    public const string POPUP_ERROR_WEBVIEW_SESSION_BUTTON = "popup_error_webview_session_button";
    public const string POPUP_ERROR_SHARING_VIOLATION_HEAD = "popup_error_sharing_violation_head";
    public const string POPUP_ERROR_SHARING_VIOLATION_MESSAGE = "popup_error_sharing_violation_message";
    public const string POPUP_ERROR_SHARING_VIOLATION_BUTTON = "popup_error_sharing_violation_button";
    /// <summary>
    /// The SSL error has a bootup variant and a general variant, each with HEAD, MESSAGE and
    /// BUTTON.
    /// </summary>
    public const string POPUP_ERROR_BOOTUP_SSL_HEAD = "popup_error_bootup_ssl_head";
    public const string POPUP_ERROR_BOOTUP_SSL_MESSAGE = "popup_error_bootup_ssl_message";
    public const string POPUP_ERROR_BOOTUP_SSL_BUTTON = "popup_error_bootup_ssl_button";
    public const string POPUP_ERROR_SSL_HEAD = "popup_error_ssl_head";
    public const string POPUP_ERROR_SSL_MESSAGE = "popup_error_ssl_message";
    public const string POPUP_ERROR_SSL_BUTTON = "popup_error_ssl_button";
    /// <summary>
    /// Corrupted files flow in four popups: a check question with CONFIRM/DECLINE, a checking popup
    /// with no button, a reinstall question with CONFIRM/DECLINE, and a completion popup with one
    /// BUTTON.
    /// </summary>
    public const string POPUP_CHECK_CORRUPTED_FILES_HEAD = "popup_check_corrupted_files_head";
    public const string POPUP_CHECK_CORRUPTED_FILES_MESSAGE = "popup_check_corrupted_files_message";
    public const string POPUP_CHECK_CORRUPTED_FILES_CONFIRM = "popup_check_corrupted_files_confirm";
    public const string POPUP_CHECK_CORRUPTED_FILES_DECLINE = "popup_check_corrupted_files_decline";
    /// <summary>
    /// The checking popup has only HEAD and MESSAGE, like the other progress popups above.
    /// </summary>
    public const string POPUP_CHECKING_CORRUPTED_FILES_HEAD = "popup_checking_corrupted_files_head";
    public const string POPUP_CHECKING_CORRUPTED_FILES_MESSAGE = "popup_checking_corrupted_files_message";
    public const string POPUP_REINSTALL_CORRUPTED_FILES_HEAD = "popup_reinstall_corrupted_files_head";
    public const string POPUP_REINSTALL_CORRUPTED_FILES_MESSAGE = "popup_reinstall_corrupted_files_message";
    public const string POPUP_REINSTALL_CORRUPTED_FILES_CONFIRM = "popup_reinstall_corrupted_files_confirm";
    public const string POPUP_REINSTALL_CORRUPTED_FILES_DECLINE = "popup_reinstall_corrupted_files_decline";
    /// <summary>
    /// Completion popup for the corrupted files check, with its single button key. These are the
    /// last keys declared in the struct.
    /// </summary>
    public const string POPUP_CHECK_CORRUPTED_FILES_COMPLETED_HEAD = "popup_check_corrupted_files_completed_head";
    public const string POPUP_CHECK_CORRUPTED_FILES_COMPLETED_MESSAGE = "popup_check_corrupted_files_completed_message";
    public const string POPUP_CHECK_CORRUPTED_FILES_COMPLETED_BUTTON = "popup_check_corrupted_files_completed_button";
  }
}
