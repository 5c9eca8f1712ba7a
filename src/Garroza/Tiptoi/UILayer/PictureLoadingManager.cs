/*
 * Loads images for views one at a time and caches the resulting sprites by file path. LoadImage
 * queues an entry pairing an image with a view, and LoadNext asks that image to fetch or locate
 * its file. A coroutine reads the file into a texture, and the sprite is cached and handed to the
 * view before PrepareNext starts the next entry. _isLoading keeps a second chain from starting
 * while one runs. _currentEntry is cleared when its request is withdrawn, so a late result is
 * cached but not delivered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.Networking;

namespace Garroza.Tiptoi.UILayer
{
    public class PictureLoadingManager : MonoBehaviour
    {
        /// <summary>
        /// Sprite cache; a request hits it only when its ImagePath equals the file path that an
        /// earlier load reported.
        /// </summary>
        Dictionary<string, Sprite> _spritesByTextureFilePath;
        
        List<Entry> _entries;

        struct Entry
        {
            public Entry(IDownloadableImage image, IDownloadableImageView view)
            {
                Image = image;
                ImageView = view;
            }
            
            public IDownloadableImage Image { get; private set; }

            public IDownloadableImageView ImageView { get; private set; }

            public bool IsEmpty => Image == null || ImageView == null;

            public static Entry Empty()
            {
                return new Entry(null, null);
            }

        }

        /// <summary>
        /// The entry now being loaded; Empty when idle or when its request was withdrawn mid-load.
        /// </summary>
        Entry _currentEntry;

        bool _isLoading;

        public void Wake()
        {
            _spritesByTextureFilePath = new Dictionary<string, Sprite>();
            _entries = new List<Entry>();
            
            DeclareAsSingleton();
        }

        public void LoadImage(IDownloadableImage image, IDownloadableImageView imageView)
        {
            // A view waits only for its latest request: older queued or in-flight requests for the
            // same view are dropped first.
            TryRemoveDuplicateViews(imageView);
            
            // Cache hits are answered synchronously, before this method returns.
            if (_spritesByTextureFilePath.ContainsKey(image.ImagePath))
            {
                imageView.OnImageReady(_spritesByTextureFilePath[image.ImagePath]);
                return;
            }

            _entries.Add(new Entry(image, imageView));
            // A chain is already running and will reach this entry through PrepareNext.
            if (_isLoading)
            {
                return;
            }

            _isLoading = true;
            LoadNext();
        }

        public void RemoveRequest(IDownloadableImageView imageView, IDownloadableImage image)
        {
            var entriesToRemove = _entries.Where(x => x.ImageView == imageView && x.Image == image).ToList();

            if (!_currentEntry.IsEmpty)
            {
                if (_currentEntry.ImageView == imageView && _currentEntry.Image == image)
                {
                    _currentEntry = Entry.Empty();
                }
            }

            foreach (var entry in entriesToRemove)
            {
                _entries.Remove(entry);
            }
        }

        void TryRemoveDuplicateViews(IDownloadableImageView view)
        {
            if (_currentEntry.ImageView == view)
            {
                _currentEntry = Entry.Empty();
            }
            
            var entriesToRemove = _entries.Where(x => x.ImageView == view).ToList();

            foreach (var entry in entriesToRemove)
            {
                _entries.Remove(entry);
            }
        }

        void LoadNext()
        {
            // Takes the oldest entry; both callers reach here only with a non-empty queue.
            _currentEntry = _entries[0];
            _entries.RemoveAt(0);

            _currentEntry.Image.GetOrLoadImage(
                OnPictureLoaded,
                OnPictureLoadingError
            );
        }

        /// <summary>
        /// A failed fetch is logged and skipped, and the view is not notified.
        /// </summary>
        void OnPictureLoadingError(Exception exception)
        {
            Debug.LogWarning($"{nameof(PictureLoadingManager)}: {exception.Message}");
            PrepareNext();
        }

        void OnPictureLoaded(string filePath)
        {
            StartCoroutine(LoadTextureAsync(filePath));
        }

        IEnumerator LoadTextureAsync(string filePath)
        {
            var formattedFilePath = $"file:///{filePath}";
            var request = UnityWebRequestTexture.GetTexture(formattedFilePath);
            yield return request.SendWebRequest();

            var texture = request.isNetworkError || request.isHttpError ? null : DownloadHandlerTexture.GetContent(request);
            
            if (TextureDownloadWasSuccessful(request, texture))
            {
                texture.mipMapBias = -0.5f;
                texture.filterMode = FilterMode.Trilinear;
                texture.Apply();
                OnTextureLoaded(texture, filePath);
            }
            else
            {
                Debug.Log($"Error while loading product picture, filePath={filePath}");
                // A file that cannot be read into a usable texture is deleted from disk before the
                // queue moves on.
                File.Delete(filePath);
                PrepareNext();
            }
        }

        bool TextureDownloadWasSuccessful(UnityWebRequest request, Texture2D texture)
        {
            // Rejects tiny results: 8x8 fails, while 12x4 passes because only one side must exceed
            // 10 pixels.
            return !request.isNetworkError && texture != null && (texture.width > 10 || texture.height > 10);
        }

        void OnTextureLoaded(Texture2D texture, string filePath)
        {
            var sprite = CreateSprite(texture);
            
            if (!_spritesByTextureFilePath.ContainsKey(filePath))
            {
                _spritesByTextureFilePath.Add(filePath, sprite);
            }
            else
            {
                _spritesByTextureFilePath[filePath] = sprite;
            }

            // The request may have been withdrawn during loading; the sprite stays cached but no
            // view is called.
            if (!_currentEntry.IsEmpty)
            {
                _currentEntry.ImageView.OnImageReady(sprite);
            }
            PrepareNext();
        }

        /// <summary>
        /// Every completion path ends here, so the chain either continues or clears _isLoading,
        /// letting the next LoadImage restart it.
        /// </summary>
        void PrepareNext()
        {
            _currentEntry = Entry.Empty();
            if (_entries.Count == 0)
            {
                _isLoading = false;
                return;
            }
            LoadNext();
        }

        Sprite CreateSprite(Texture2D texture)
        {
            var rect = new Rect(0, 0, texture.width, texture.height);
            var pivot = new Vector2(texture.width / 2f, texture.height / 2f);
            return Sprite.Create(texture, rect, pivot, 100);
        }

        void DeclareAsSingleton()
        {
            _instance = this;
        }

        static PictureLoadingManager _instance;

        public static PictureLoadingManager instance => _instance;
    }
}
