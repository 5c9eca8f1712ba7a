/*
 * Represents one downloadable game file and its copy in persistent storage. FromSkeleton fixes the
 * directory and parses the modification time to UTC; after a JSON load
 * CalculatePostSerializationValues restores that time, and the ModifiedAt getter otherwise parses
 * lazily. GetOrLoadFile downloads only when the file is missing, and Catalog uses it to download
 * products and uses Url to group products into clusters.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.API;

namespace Garroza.Tiptoi.BusinessLayer {
    [Serializable]
    public class GameFile : JsonSerializable<GameFile>
    {
        [SerializeField] private int _id;
        [SerializeField] private string _version;
        [SerializeField] private string _modifiedAt;
        [SerializeField] private string _url;
        [SerializeField] private string _fileName;
        [SerializeField] private string _fileDirectory;
        private DateTime _modifiedAtDeserialzed = DateTime.MinValue;

        public static GameFile FromSkeleton(GameFileSkeleton skeleton) {
            var gameFile = new GameFile {
                _id = skeleton.id,
                _url = skeleton.url,
                _version = skeleton.version,
                _modifiedAt = skeleton.modifiedAt,
                _fileName = skeleton.fileName,
                _fileDirectory = Application.persistentDataPath + "/game_files/" + UnitySingleton<ManagerService>.Instance.Language + "/" + skeleton.id + "/" + skeleton.version + "/"
            };
            gameFile._modifiedAtDeserialzed = DateTime.Parse(gameFile._modifiedAt).ToUniversalTime();
            return gameFile;
        }

        public override void CalculatePostSerializationValues() {
            base.CalculatePostSerializationValues();
            _modifiedAtDeserialzed = DateTime.Parse(_modifiedAt).ToUniversalTime();
        }

        public void GetOrLoadFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null) {
            if (!IsLocal) {
                // Uses the directory fixed at construction, the same one FilePath uses.
                var filedirectory = _fileDirectory;
                // Completion reports FilePath rather than the downloader's value; cancel is
                // forwarded so a caller can abort the transfer.
                UnitySingleton<Downloader>.Instance.DownloadAndSave(_url, filedirectory, _fileName, complete => onComplete?.Invoke(FilePath), onError, onProgress, cancel);
            } else {
                onComplete?.Invoke(FilePath);
            }
        }

        public void DeleteLocalFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null) {
            if (File.Exists(FilePath)) {
                File.Delete(FilePath);
            }
            // Invoked whether or not a file was deleted.
            onComplete?.Invoke(FilePath);
        }


        public int Id => _id;

        public string Version => _version;

        public DateTime ModifiedAt {
            get {
                if (_modifiedAtDeserialzed == DateTime.MinValue) {
                    // Parses lazily when the value is still MinValue; setting MinValue through the
                    // setter forces a re-parse.
                    _modifiedAtDeserialzed = DateTime.Parse(_modifiedAt).ToUniversalTime();
                }
                return _modifiedAtDeserialzed;
            }
            set => _modifiedAtDeserialzed = value;
        }

        public string FilePath => _fileDirectory + _fileName;

        public string Url => _url;

        public string FileName => _fileName;

        /// <summary>
        /// As IsUpToDate is constant true, this comes down to whether a file exists at FilePath.
        /// </summary>
        public bool IsLocal => File.Exists(FilePath) && IsUpToDate;

        public bool IsUpToDate => true;
    }
}
