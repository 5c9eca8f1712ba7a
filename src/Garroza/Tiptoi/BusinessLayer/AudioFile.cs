/*
 * Describes one downloadable audio file and maps it to a local path under
 * persistentDataPath/audio_files, fetching it on demand through the Downloader singleton. The
 * modification time is kept twice: as the serialized string _modifiedAt and as a parsed UTC
 * DateTime that JSON does not carry. The parsed value is rebuilt after deserialization or lazily
 * on first read.
 */
using System;
using System.IO;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;
using FileAccess = System.IO.File;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class AudioFile : JsonSerializable<AudioFile>
    {
        [SerializeField] private string _modifiedAt;
        [SerializeField] private string _url;
        [SerializeField] private string _sampleUrl;
        [SerializeField] private string _fileName;
        [SerializeField] private string _filePath;
        /// <summary>
        /// Private and without SerializeField, so JsonUtility drops it; DateTime.MinValue marks it
        /// as not yet parsed.
        /// </summary>
        private DateTime _modifiedAtDeserialzed;

        public static AudioFile FromSkeleton(AudioFileSkeleton skeleton)
        {
            AudioFile audioFile = new AudioFile()
            {
                _url = skeleton.url,
                _fileName = skeleton.fileName,
                _sampleUrl = skeleton.sampleUrl,
                _modifiedAt = skeleton.modifiedAt,
                _filePath = Application.persistentDataPath + "/audio_files/" + skeleton.fileName
            };

            // DateTime.Parse throws on a null or unparsable modifiedAt, so a bad skeleton fails
            // here.
            audioFile._modifiedAtDeserialzed = DateTime.Parse(audioFile._modifiedAt).ToUniversalTime();

            return audioFile;
        }

        public override void CalculatePostSerializationValues()
        {
            base.CalculatePostSerializationValues();
            _modifiedAtDeserialzed = DateTime.Parse(_modifiedAt).ToUniversalTime();
        }

        /// <summary>
        /// When IsLocal is false the file is downloaded into the audio_files folder, and _filePath
        /// is replaced by the path the downloader reports before onComplete runs. Otherwise
        /// onComplete gets the stored path at once. Errors, progress and cancellation are only
        /// handed on to the downloader.
        /// </summary>
        public void GetOrLoadFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null, System.Threading.CancellationTokenSource cancel = null)
        {
            if (!IsLocal)
            {
                // File not present on device or outdated
                var loadDir = Application.persistentDataPath + "/audio_files/";
                UnitySingleton<Downloader>.Instance.DownloadAndSave(url: Url,
                    targetDirPath: loadDir,
                    fileName: _fileName,
                    onComplete: filepath => { _filePath = filepath; onComplete?.Invoke(_filePath); },
                    onError: onError, onProgress: onProgress, cancel: cancel);
            }
            else
            {
                onComplete?.Invoke(_filePath);
            }
        }

        public void DeleteLocalFile(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // onComplete runs with the path whether or not a file was there to delete.
            if (FileAccess.Exists(FilePath))
                FileAccess.Delete(FilePath);

            onComplete?.Invoke(FilePath);
        }

        public DateTime ModifiedAt
        {
            get
            {
                // Covers objects created by JsonUtility on which CalculatePostSerializationValues
                // has not run.
                if (_modifiedAtDeserialzed == DateTime.MinValue)
                    _modifiedAtDeserialzed = DateTime.Parse(_modifiedAt).ToUniversalTime();

                return _modifiedAtDeserialzed;
            }
            // Changes only the parsed value; _modifiedAt, and thus the JSON, keep the old string.
            set => _modifiedAtDeserialzed = value;
        }

        public string FilePath => _filePath;
        public string Url => _url;
        public string SampleUrl => _sampleUrl;
        public string FileName => _fileName;
        public bool IsLocal => FileAccess.Exists(_filePath) && IsUpToDate;
        public bool IsUpToDate => false;
    }
}
