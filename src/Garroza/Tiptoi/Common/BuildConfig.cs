/*
 * Decides once per run whether the build targets the production backend and production analytics,
 * reading StreamingAssets/BuildConfig.txt when it exists. Both public properties trigger the same
 * lazy import, so the first read of either fixes both values.
 */
using System.IO;
using UnityEngine;

namespace Garroza.Tiptoi.Common
{
    public static class BuildConfig
    {
        private static bool _isProductionBuildForBackend;
        private static bool _isProductionBuildForAnalytics;
        private static bool _importedEnvironmentConfig;

        public static bool IsProductionBuildForBackend
        {
            get
            {
                ImportEnvironmentConfig();
                return _isProductionBuildForBackend;
            }
        }

        public static bool IsProductionBuildForAnalytics
        {
            get
            {
                ImportEnvironmentConfig();
                return _isProductionBuildForAnalytics;
            }
        }

        private static void ImportEnvironmentConfig()
        {
            if (_importedEnvironmentConfig)
            {
                return;
            }

            // Set before the file is read so that every later call returns at once.
            _importedEnvironmentConfig = true;
            string filePath = Application.streamingAssetsPath + "/BuildConfig.txt";
            if (File.Exists(filePath))
            {
                string buildConfig = File.ReadAllText(filePath);

                // With a config file, analytics is never production; only the backend flag depends
                // on the file's text.
                _isProductionBuildForAnalytics = false;
                
                if (buildConfig.Contains("use-production-backend = true"))
                {
                    _isProductionBuildForBackend = true;
                }
                else
                {
                    _isProductionBuildForBackend = false;
                }

                return;
            }

            // Without a config file the backend is production, and analytics is production only
            // outside the editor and debug builds.
            _isProductionBuildForBackend = true;

            if (Application.isEditor || Debug.isDebugBuild)
            {
                _isProductionBuildForAnalytics = false;
                return;
            }

            _isProductionBuildForAnalytics = true;
        }
        
    }
}
