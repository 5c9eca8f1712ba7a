/*
 * Sends screen views and user-action events to the Google Analytics plug-in, behind a process-wide
 * flag that only the enable and disable methods change. Each event helper builds a category, an
 * action text and a label, and passes them through one private sender that drops them while the
 * flag is off.
 */
using Garroza.Tiptoi.UILayer;
using Plugins.GoogleAnalyticsV4;

namespace TiptoiUILayer.Scripts.Runtime.Utils.Tracking
{
    /// <summary>
    /// The app's analytics: views and user actions go to the analytics plug-in, only while the user
    /// has agreed to tracking.
    /// </summary>
    public static class TrackingManager
    {
        /// <summary>
        /// Static and false at start-up; nothing here reads the stored consent, so tracking stays
        /// off until EnableTracking runs in this process.
        /// </summary>
        public static bool IsEnabled { get; private set; }

        /// <summary>
        /// Stores the consent, so the next start enables tracking again.
        /// </summary>
        public static void EnableTracking()
        {
            PersistenceManager.Instance.TrackingIsEnabled = true;
            // The stored flag is written on every call, but the session starts only when the flag
            // changes from off to on, so a repeated call starts no second session.
            if (!IsEnabled)
            {
                IsEnabled = true;
                GoogleAnalytics.StartSession();
            }
        }

        public static void DisableTracking()
        {
            PersistenceManager.Instance.TrackingIsEnabled = false;
            if (IsEnabled)
            {
                IsEnabled = false;
                GoogleAnalytics.StopSession();
            }
        }

        public static void OpenedView(ContentScreenKind screenKind)
        {
            if (IsEnabled)
            {
                GoogleAnalytics.LogScreen(screenKind.ToString());
            }
        }

        public static void FoundProduct(ContentScreenKind screenKind, FoundProductMethod method, string productId)
        {
            // For screenKind Audio, the action reads "Found on Audio by " followed by the method's
            // enum name.
            SendEvent("Product", "Found on " + screenKind + " by " + method, productId);
        }

        public static void InstalledProduct(string productId, string productName)
        {
            SendEvent("Product", "Installed", productId + " " + productName);
        }

        public static void OpenedMarketingTile(MarketingGridItemData tileData)
        {
            // tileData and its MarketingTile must not be null, because the label is read before
            // SendEvent checks IsEnabled, even while tracking is off.
            SendEvent("Marketing", "Opened tile", tileData.MarketingTile.Target);
        }

        public static void ConnectedPen(string serialNumber, OldPenGeneration generation)
        {
            SendEvent("Pen", "Connected " + generation, serialNumber);
        }

        public static void StartedUserRegistration(bool registerNewsletter)
        {
            SendEvent("Account", "Started registration", registerNewsletter ? "with newsletter" : "without newsletter");
        }

        public static void CompletedUserRegistration()
        {
            SendEvent("Account", "Completed registration", "");
        }

        private static void SendEvent(string category, string action, string label)
        {
            if (IsEnabled)
            {
                GoogleAnalytics.LogEvent(category, action, label);
            }
        }
    }
}
