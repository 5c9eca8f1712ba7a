/*
 * Describes one pen firmware image and manages its local copy. FromSkeleton parses the generation
 * name into the Generation enum and fixes the local directory as
 * persistentDataPath/firmware/<language>/<generation>/<version>/; any exception there is logged
 * and yields null. Because IsLocal is constant false, GetOrLoadFile always hands the URL to the
 * Downloader, which saves into that directory.
 */
using System;
using UnityEngine;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class Firmware : JsonSerializable<Firmware>
    {
        [SerializeField] private Generation _penGeneration;
        [SerializeField] private int _version;
        [SerializeField] private string _checksum;
        [SerializeField] private string _url;
        [SerializeField] private string _fileName;
        [SerializeField] private string _fileDirectory;

        public static Firmware FromSkeleton(FirmwareSkeleton skeleton) {
            try {
                return new Firmware {
                    _url = skeleton.url,
                    _version = skeleton.version,
                    _checksum = skeleton.checksum,
                    _penGeneration = (Generation)Enum.Parse(typeof(Generation), skeleton.penGeneration),
                    _fileName = skeleton.fileName,
                    _fileDirectory = Application.persistentDataPath + "/firmware/" + UnitySingleton<ManagerService>.Instance.Language + "/" + skeleton.penGeneration + "/" + skeleton.version + "/"
                };
            } catch (Exception ex) {
                Debug.LogWarning("Could not parse Firmware from skeleton. " + ex);
                return null;
            }
        }

        public void GetOrLoadFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null) {
            if (!IsLocal) {
                // Uses the stored directory, so the download lands at the reported FilePath.
                var filedirectory = _fileDirectory;
                // The downloader's completion value is ignored and FilePath is reported instead;
                // no cancellation source is passed.
                UnitySingleton<Downloader>.Instance.DownloadAndSave(_url, filedirectory, _fileName, complete => onComplete?.Invoke(FilePath), onError, onProgress, null);
            } else {
                onComplete?.Invoke(FilePath);
            }
        }

        public void DeleteLocalFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null) {
            // A missing file is not an error; onComplete fires with the path either way.
            if (System.IO.File.Exists(FilePath)) {
                System.IO.File.Delete(FilePath);
            }
            onComplete?.Invoke(FilePath);
        }

        public Generation PenGeneration => _penGeneration;

        public int Version => _version;

        public string Checksum => _checksum;

        /// <summary>
        /// Relies on _fileDirectory ending in a slash.
        /// </summary>
        public string FilePath => _fileDirectory + _fileName;

        public bool IsLocal => false;
    }
}
