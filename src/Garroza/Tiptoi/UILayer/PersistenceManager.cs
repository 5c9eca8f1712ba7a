/*
 * Stores user settings and one-time UI prompt flags as booleans in Unity PlayerPrefs, with each
 * property bound to a fixed key. A read falls back to a per-property default when the key was
 * never written. The auto-update, auto-install, tracking and tracking-popup flags default to
 * false. The popup and overlay show flags and the account-interest flag default to true. Every
 * write is saved at once, and Instance is only available after DeclareAsSingleton.
 */
using UnityEngine;


namespace Garroza.Tiptoi.UILayer
{
    public class PersistenceManager : MonoBehaviour
    {
        static PersistenceManager _instance;

		public void DeclareAsSingleton()
		{
			_instance = this;
		}

		public static PersistenceManager Instance => _instance;

		/// <summary>
		/// These strings are the actual PlayerPrefs keys, so renaming one orphans the value already
		/// stored and reverts that setting to its default.
		/// </summary>
		const string AUTO_UPDATE_FIRMWARE = "AutoUpdateFirmware";
		const string AUTO_UPDATE_PRODUCTS = "AutoUpdateProducts";
        const string AUTO_INSTALL_LOCAL_PRODUCTS = "AutoInstallLocalProducts";
        const string USER_IS_INTERESTED_IN_ACCOUNT = "UserIsInterestedInAccount";

		const string SHOW_PC_DOWNLOAD_POPUP = "UserInterface.ShowPCDownloadPopup";
		const string SHOW_INSTALLATIONS_COMPLETED_POPUP = "UserInterface.ShowInstallationsCompletedPopup";
        const string SHOW_EJECT_PEN_POPUP = "UserInterface.ShowEjectPenPopup";
		const string SHOW_TUTORIAL_PROMPT_OVERLAY = "UserInterface.ShowTutorialPromptOverlay";
        const string SHOW_WIFI_PEN_PROMPT_OVERLAY = "UserInterface.ShowWifiPenPromptOverlay";

        const string TRACKING_ENABLED = "TrackingEnabled";
        const string USER_ALREADY_CONFIRMED_OR_DECLINED_TRACKING_POPUP = "UserAlreadyConfirmedOrDeclinedTrackingPopup";

        public bool AutoUpdateFirmware
        {
            get
            {
                return GetBool(AUTO_UPDATE_FIRMWARE);
            }
            set
            {
                SetBool(AUTO_UPDATE_FIRMWARE, value);
            }
        }

        public bool AutoUpdateProducts
        {
            get
            {
                return GetBool(AUTO_UPDATE_PRODUCTS);
            }
            set
            {
                SetBool(AUTO_UPDATE_PRODUCTS, value);
            }
        }

        public bool AutoInstallLocalProducts
        {
            get
            {
                return GetBool(AUTO_INSTALL_LOCAL_PRODUCTS);
            }
            set
            {
                SetBool(AUTO_INSTALL_LOCAL_PRODUCTS, value);
            }
        }

        /// <summary>
        /// The default is true, so the popup counts as enabled until something stores false under
        /// this key.
        /// </summary>
        public bool ShowPCDownloadPopup
        {
            get
            {
                return GetBool(SHOW_PC_DOWNLOAD_POPUP, true);
            }
            set
            {
                SetBool(SHOW_PC_DOWNLOAD_POPUP, value);
            }
        }

        public bool ShowInstallationsCompletedPopup
        {
            get
            {
                return GetBool(SHOW_INSTALLATIONS_COMPLETED_POPUP, true);
            }
            set
            {
                SetBool(SHOW_INSTALLATIONS_COMPLETED_POPUP, value);
            }
        }

        public bool ShowTutorialPromptOverlay
        {
            get
            {
                return GetBool(SHOW_TUTORIAL_PROMPT_OVERLAY, true);
            }
            set
            {
                SetBool(SHOW_TUTORIAL_PROMPT_OVERLAY, value);
            }
        }

        public bool ShowWifiPenPromptOverlay
        {
            get
            {
                return GetBool(SHOW_WIFI_PEN_PROMPT_OVERLAY, true);
            }
            set
            {
                SetBool(SHOW_WIFI_PEN_PROMPT_OVERLAY, value);
            }
        }

        public bool ShowEjectPenPopup
        {
            get
            {
                return GetBool(SHOW_EJECT_PEN_POPUP, true);
            }
            set
            {
                SetBool(SHOW_EJECT_PEN_POPUP, value);
            }
        }

        public bool UserIsInterestedInAccount
        {
            get
            {
                return GetBool(USER_IS_INTERESTED_IN_ACCOUNT, true);
            }
            set
            {
                SetBool(USER_IS_INTERESTED_IN_ACCOUNT, value);
            }
        }

        /// <summary>
        /// Tracking reads false until it is explicitly set, so a fresh install starts with it off.
        /// </summary>
        public bool TrackingIsEnabled
        {
            get
            {
                return GetBool(TRACKING_ENABLED);
            }
            set
            {
                SetBool(TRACKING_ENABLED, value);
            }
        }

        /// <summary>
        /// A false default means a fresh install treats the tracking popup as not yet answered.
        /// </summary>
        public bool UserAlreadyConfirmedOrDeclinedTrackingPopup
        {
            get
            {
                return GetBool(USER_ALREADY_CONFIRMED_OR_DECLINED_TRACKING_POPUP);
            }
            set
            {
                SetBool(USER_ALREADY_CONFIRMED_OR_DECLINED_TRACKING_POPUP, value);
            }
        }

        /// <summary>
        /// Values are stored as ints, and any nonzero int reads as true. For example, a key that
        /// was never written returns defaultValue, while a stored 0 returns false even when the
        /// default is true.
        /// </summary>
        bool GetBool(string key, bool defaultValue = false)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetInt(key) != 0;
            }
            return defaultValue;
        }

        void SetBool(string key, bool bValue)
        {
            PlayerPrefs.SetInt(key, bValue ? 1 : 0);
            // Saving after each write flushes the change to disk immediately instead of waiting
            // for application quit.
            PlayerPrefs.Save();
        }

        public void ClearPlayerPrefs()
        {
            // DeleteAll removes every PlayerPrefs key in the app, not only the ones declared here,
            // so afterwards every property reads its default.
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Only these three flags return to true; ShowEjectPenPopup, ShowWifiPenPromptOverlay and
        /// the remaining properties keep their stored values. Each assignment triggers its own
        /// Save.
        /// </summary>
        public void ResetOneTimeProperties()
        {
            ShowPCDownloadPopup = true;
            ShowTutorialPromptOverlay = true;
            ShowInstallationsCompletedPopup = true;
        }
    }
}
