/*
 * Turns a marketing tile skeleton into a tile: the type string becomes a TileType, and a local
 * cache path is built from the persistent data folder, the language and the file name taken from
 * the image URL. GetOrLoadImage hands back that cached path, first downloading the image through
 * the Downloader singleton if the file is missing. DeleteLocalImage removes the cached file. The
 * derived directory and file name are serialized fields, so they are kept along with the tile's
 * content.
 */
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class MarketingTile : JsonSerializable<MarketingTile>, IDownloadableImage
    {
        [SerializeField] private string _text;
        [SerializeField] private string _image;
        [SerializeField] private TileType _type;
        [SerializeField] private string _target;

        [SerializeField] private string _fileName;
        [SerializeField] private string _fileDirectory;

        /// <summary>
        /// The directory set here uses Language.UNINITIALIZED; FromSkeleton replaces it with the
        /// requested language's folder.
        /// </summary>
        private static MarketingTile FromUndefinedLanguageSkeleton(MarketingTileSkeleton skeleton)
        {
            var tile = new MarketingTile
            {
                _text = skeleton.text,
                _image = skeleton.image,
                _target = skeleton.target,
                _fileDirectory = Application.persistentDataPath + "/marketing_tiles/" + Language.UNINITIALIZED + "/",
                _type = DetermineTileTypeFromString(skeleton.type),
            };
            tile._fileName = DetermineFileNameFromImageUri(DetermineImageUriFromString(skeleton.image));
            return tile;
        }

        public static MarketingTile FromSkeleton(MarketingTileSkeleton skeleton, Language language)
        {
            var tile = FromUndefinedLanguageSkeleton(skeleton);
            // The language is added through its string form, giving one cache folder per language.
            tile._fileDirectory = Application.persistentDataPath + "/marketing_tiles/" + language + "/";
            return tile;
        }

        /// <summary>
        /// Matching ignores case. Null or unknown strings fall back to TTMANAGER, just as
        /// "ttmanager" does.
        /// </summary>
        private static TileType DetermineTileTypeFromString(string typeString)
        {
            if ("internal".Equals(typeString, StringComparison.InvariantCultureIgnoreCase))
            {
                return TileType.INTERNAL;
            }
            if ("external".Equals(typeString, StringComparison.InvariantCultureIgnoreCase))
            {
                return TileType.EXTERNAL;
            }
            if ("ttmanager".Equals(typeString, StringComparison.InvariantCultureIgnoreCase))
            {
                return TileType.TTMANAGER;
            }
            return TileType.TTMANAGER;
        }

        /// <summary>
        /// The Uri constructor throws on null or relative strings; those cases return null instead.
        /// </summary>
        private static Uri DetermineImageUriFromString(string uriString)
        {
            try
            {
                return new Uri(uriString);
            }
            catch
            {
                return null;
            }
        }

        private static string DetermineFileNameFromImageUri(Uri imageUri)
        {
            try
            {
                var imageFileName = imageUri.Segments[imageUri.Segments.Length - 1];
                // The name needs at least one character before a dot and must end in jpg, jpeg or
                // png, written all lowercase or all uppercase. For example, "a.Png" fails and
                // yields "".
                if (Regex.IsMatch(imageFileName, ".+\\.{1,1}(jpg|JPG|jpeg|JPEG|png|PNG)$"))
                {
                    return imageFileName;
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        public void GetOrLoadImage(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (_fileName != null)
            {
                if (IsImageLocal)
                {
                    onComplete?.Invoke(ImagePath);
                }
                else
                {
                    // The download callback ignores the path it is given and reports ImagePath, so
                    // callers get the same path as in the already-local case.
                    UnitySingleton<Downloader>.Instance.DownloadAndSave(Image, _fileDirectory, _fileName, path => onComplete?.Invoke(ImagePath), onError, onProgress, null);
                }
            }
            else
            {
                onError?.Invoke(new InvalidOperationException("No filename set"));
            }
        }

        public void DeleteLocalImage(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // The delete runs synchronously, and onComplete receives the path whether or not a
            // file existed.
            if(System.IO.File.Exists(ImagePath))
            {
                System.IO.File.Delete(ImagePath);
            }
            if(onComplete != null)
            {
                onComplete(ImagePath);
            }
        }

        public string ImagePath { get { return _fileDirectory + _fileName; } }

        /// <summary>
        /// The null check comes first so that a tile without a file name is never reported as
        /// cached.
        /// </summary>
        public bool IsImageLocal { get { return _fileName != null && System.IO.File.Exists(ImagePath); } }

        public enum TileType
        {
            INTERNAL,
            EXTERNAL,
            TTMANAGER
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        public TileType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string Target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
            }
        }
    }
}
