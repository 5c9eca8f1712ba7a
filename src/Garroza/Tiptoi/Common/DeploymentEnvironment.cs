/*
 * Decides whether the backend and analytics run against production. A "-env dev" or "-env prod"
 * command-line pair overrides the values that BuildConfig supplies. The result is computed on the
 * first read of either property and then cached, and GetBackendString picks between two strings on
 * the backend flag.
 */
using System;

namespace Garroza.Tiptoi.Common
{
    public static class DeploymentEnvironment
    {
        public const string CMD_ENV_NAME = "-env";
        public const string CMD_ENV_PARAM_DEV = "dev";
        public const string CMD_ENV_PARAM_PROD = "prod";

        private static bool _wasEvaluated;
        private static bool _isProductionForBackend;
        private static bool _isProductionForAnalytics;


        public static bool IsProductionForBackend
        {
            get
            {
                if (!_wasEvaluated)
                    Evaluate();
                return _isProductionForBackend;
            }
        }

        public static bool IsProductionForAnalytics
        {
            get
            {
                if (!_wasEvaluated)
                    Evaluate();
                return _isProductionForAnalytics;
            }
        }

        /// <summary>
        /// Example: with a production backend, GetBackendString("a", "b") returns "b".
        /// </summary>
        public static string GetBackendString(string devString, string prodString)
        {
            return IsProductionForBackend ? prodString : devString;
        }

        /// <summary>
        /// Public, so calling it again re-reads the command line and BuildConfig and replaces the
        /// cached flags.
        /// </summary>
        public static void Evaluate()
        {
            string env;
            bool overwriteSetting = false;
            bool useProd = false;

            // A value other than "dev" or "prod" leaves overwriteSetting false, so BuildConfig
            // decides.
            if (TryGetCommandArg(CMD_ENV_NAME, out env))
            {
                if (env == CMD_ENV_PARAM_DEV)
                {
                    useProd = false;
                    overwriteSetting = true;
                }
                else if (env == CMD_ENV_PARAM_PROD)
                {
                    useProd = true;
                    overwriteSetting = true;
                }
            }

            if (overwriteSetting)
            {
                // An override sets both flags to the same value, whereas BuildConfig can give them
                // different values.
                _isProductionForBackend = useProd;
                _isProductionForAnalytics = useProd;
            }
            else
            {
                _isProductionForBackend = BuildConfig.IsProductionBuildForBackend;
                _isProductionForAnalytics = BuildConfig.IsProductionBuildForAnalytics;
            }

            _wasEvaluated = true;
        }

        /// <summary>
        /// Returns the value after the first occurrence of argName, e.g. "-env prod" gives "prod".
        /// A trailing "-env" with nothing after it gives false and an empty string.
        /// </summary>
        private static bool TryGetCommandArg(string argName, out string argValue)
        {
            string[] args = Environment.GetCommandLineArgs();
            for (int idx = 0; idx < args.Length; ++idx)
            {
                if (args[idx] == argName)
                {
                    if (args.Length > idx + 1)
                    {
                        argValue = args[idx + 1];
                        return true;
                    }
                }
            }

            argValue = "";
            return false;
        }
    }
}
