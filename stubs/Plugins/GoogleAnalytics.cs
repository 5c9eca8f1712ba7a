// Stand-in for the vendor analytics plug-in (its session, screen and event hits, and the patch that
// reads the client id). No hit leaves the machine: each is logged.
using System;
using UnityEngine;

namespace Plugins.GoogleAnalyticsV4
{
    public static class GoogleAnalytics
    {
        public static bool IsSessionRunning { get; private set; }

        public static void StartSession()
        {
            IsSessionRunning = true;
            Debug.Log("Analytics: session started for client " + GoogleAnalyticsPatch.GetClientID());
        }

        public static void StopSession()
        {
            IsSessionRunning = false;
            Debug.Log("Analytics: session stopped");
        }

        public static void LogScreen(string screenName)
        {
            Debug.Log("Analytics: screen " + screenName);
        }

        public static void LogEvent(string category, string action, string label)
        {
            Debug.Log("Analytics: event " + category + " / " + action + " / " + label);
        }
    }

    public static class GoogleAnalyticsPatch
    {
        private const string CLIENT_ID_KEY = "AnalyticsClientId";

        /// <summary>
        /// A random id made on first use and kept in PlayerPrefs, so it stays the same across starts.
        /// </summary>
        public static string GetClientID()
        {
            string clientId = PlayerPrefs.GetString(CLIENT_ID_KEY, "");
            if (clientId.Length == 0)
            {
                clientId = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(CLIENT_ID_KEY, clientId);
                PlayerPrefs.Save();
            }

            return clientId;
        }
    }
}
