/*
 * Holds the manager application's version and download URL, and downloads it into
 * temporaryCachePath/manager/<language>/<version>/.
 */
using UnityEngine;
using System;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class Manager : JsonSerializable<Manager>
    {
        [SerializeField] private string _version;
        [SerializeField] private string _url;

        public static Manager FromSkeleton(ManagerSkeleton skeleton) {
            return new Manager() {
                _url = skeleton.url,
                _version = skeleton.version
            };
        }

        public void LoadFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null) {
            var splitted = _url.Split('/');
            // The file name is the last '/' segment of the URL, for example "setup.exe" from a URL
            // ending in "/setup.exe"; the downloader's completion value is passed straight through
            // to onComplete.
            var filename = splitted[splitted.Length - 1];
            UnitySingleton<Downloader>.Instance.DownloadAndSave(_url, GetDirectoryTheInstallerHasPermissionsFor(), filename, filepath => onComplete?.Invoke(filepath), onError, onProgress, null);
        }

        private string GetDirectoryTheInstallerHasPermissionsFor() {
            return string.Format("{0}/manager/{1}/{2}/", Application.temporaryCachePath, UnitySingleton<ManagerService>.Instance.Language, _version);
        }

        public string Version => _version;
    }
}
