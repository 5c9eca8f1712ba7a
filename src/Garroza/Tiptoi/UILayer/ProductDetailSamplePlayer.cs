/*
 * Plays a downloadable audio sample for the product that the owning overlay is showing, with a
 * play button and a pause button of which only one is visible at a time. Wake must run first
 * because it creates the dictionaries, caches the AudioSource and hooks up both buttons. A play
 * click either starts a cached clip or starts a single download coroutine for that id. When a
 * download finishes, the clip is cached and played only if that id is still the one the user asked
 * for. OnHide cancels pending downloads and stops playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.UI;
using UnityEngine.Networking;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductDetailSamplePlayer : UIElement
    {
        [InjectedComponent]
        [SerializeField]
        private Button _playButton;

        [InjectedComponent]
        [SerializeField]
        private Button _pauseButton;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _playTextMesh;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _pauseTextMesh;

        /// <summary>
        /// Pending downloads keyed by product id. An entry exists only while its download coroutine
        /// runs, so its presence doubles as the "requested" flag.
        /// </summary>
        private Dictionary<string, Coroutine> _routinesById;
        /// <summary>
        /// Finished clips keyed by id. Entries are added on a successful download and never removed
        /// here, so a later play of the same product skips the network.
        /// </summary>
        private Dictionary<string, AudioClip> _audioClipsById;

        private ProductDetailOverlay _productDetailOverlay;
        private AudioSource _audioSource;
        /// <summary>
        /// Id the user last asked to play. Pause and stop clear it, which is how a download that
        /// finishes afterwards knows not to start playback.
        /// </summary>
        private Optional<string> _playerAudioId;
        /// <summary>
        /// Timer coroutine that stops the clip at its end. It is kept so it can be cancelled before
        /// a new one starts.
        /// </summary>
        private Coroutine _playerCoroutine;


        public void Wake(ProductDetailOverlay overlay)
        {
            _playerAudioId = Optional<string>.Empty();
            _routinesById = new Dictionary<string, Coroutine>();
            _audioClipsById = new Dictionary<string, AudioClip>();
            _productDetailOverlay = overlay;
            _audioSource = GetComponent<AudioSource>();

            _playButton.onClick.AddListener(OnPlayButtonClick);
            _pauseButton.onClick.AddListener(OnPauseButtonClick);
            UpdateButtons();
        }

        public void Localize()
        {
            _playTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_audio_sample_play_button");
            _pauseTextMesh.Text = LocalizationManager.Instance.Get("product_detail_overlay_audio_sample_pause_button");
        }

        private void OnPlayButtonClick()
        {
            string id = Data.Id;

            // The target is recorded before the cache check so that DownloadClip can tell on
            // completion whether this id is still wanted.
            _playerAudioId = Optional<string>.Of(id);

            if(HasClip(id))
            {
                PlayClip(id);
            }
            else
            {
                // A repeated click during a pending download starts no second request.
                if(!ClipIsRequested(id))
                {
                    RequestClip(id);
                }
            }

            UpdateButtons();
        }

        private void OnPauseButtonClick()
        {
            PauseClip();
        }

        private void UpdateButtons()
        {
            // The pause button also shows while the target's download is pending. Pausing then
            // clears the target, so the finished download only caches the clip instead of playing
            // it.
            _pauseButton.gameObject.SetActive(_audioSource.isPlaying || IsWaitingForDownload());
            _playButton.gameObject.SetActive(!_pauseButton.gameObject.activeSelf);
        }

        public void OnHide()
        {
            // Stopping the coroutines before they reach GetContent means their clips are never
            // cached, and clearing the dictionary lets a later click request them again.
            foreach(var routine in _routinesById)
            {
                StopCoroutine(routine.Value);
            }

            _routinesById.Clear();

            StopClip();
            StopPlayerCoroutine();
            UpdateButtons();
        }

        private bool IsTargetId(string id)
        {
            return _playerAudioId.IsPresent && _playerAudioId.Get() == id;
        }

        private bool HasClip(string id)
        {
            return _audioClipsById.ContainsKey(id);
        }

        private bool ClipIsRequested(string id)
        {
            return _routinesById.ContainsKey(id);
        }

        private bool IsWaitingForDownload()
        {
            return _playerAudioId.IsPresent && ClipIsRequested(_playerAudioId.Get());
        }

        private string GetClipUrl(string id)
        {
            return CatalogManager.Instance.Accessor.GetAudio(id).AudioFile.SampleUrl;
        }

        private void RequestClip(string id)
        {
            if(!_routinesById.ContainsKey(id))
            {
                // The sample is fetched as WAV from the catalog's sample URL. The coroutine handle
                // is stored under the id at once, so ClipIsRequested sees the request immediately.
                UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(GetClipUrl(id), AudioType.WAV);
                Coroutine routine = StartCoroutine(DownloadClip(id, request));

                _routinesById.Add(id, routine);
            }
        }

        /// <summary>
        /// Runs on a failed download. It stops playback if this id was the target, aborts the
        /// request and drops the pending entry, so a later click starts a fresh download.
        /// </summary>
        private void RemoveClipRequest(string id, UnityWebRequest request)
        {
            if(ClipIsRequested(id))
            {
                if(IsTargetId(id))
                {
                    StopClip();
                }

                request.Abort();
                StopCoroutine(_routinesById[id]);
                _routinesById.Remove(id);
            }
        }

        private IEnumerator DownloadClip(string id, UnityWebRequest request)
        {
            yield return request.SendWebRequest();

            if(request.isNetworkError || request.isHttpError)
            {
                MainUI.Instance.ShowPopup(new OneButtonPopupData(Localizer.Get("popup_error_http_head"), Localizer.Get("popup_error_http_message"), new PopupButtonData(Localizer.Get("popup_error_http_button")), null, false));
                RemoveClipRequest(id, request);
                Debug.LogError("Downloading audiobook sample clip failed. " + request.error);
            }
            else
            {
                AudioClip clip = DownloadHandlerAudioClip.GetContent(request);
                _audioClipsById.Add(id, clip);

                // The pending entry is removed only after this check, so IsWaitingForDownload
                // still holds here whenever this id is the target.
                if(IsTargetId(id) && IsWaitingForDownload())
                {
                    PlayClip(id);
                }

                _routinesById.Remove(id);
            }
        }

        private void PlayClip(string id)
        {
            // Requires the clip to be cached. Callers either check HasClip first or have just
            // added it.
            _audioSource.clip = _audioClipsById[id];
            _audioSource.Play();
            // The previous end timer is cancelled so that an earlier clip's timer cannot stop this
            // one.
            StopPlayerCoroutine();
            _playerCoroutine = StartCoroutine(StopAfterClipHasFinishedPlaying());

            UpdateButtons();
        }

        private void PauseClip()
        {
            if(_audioSource.isPlaying)
            {
                _audioSource.Pause();
            }

            _playerAudioId = Optional<string>.Empty();
            UpdateButtons();
        }

        private void StopClip()
        {
            if(_audioSource.isPlaying)
            {
                _audioSource.Stop();
            }

            _playerAudioId = Optional<string>.Empty();
            _audioSource.clip = null;
            UpdateButtons();
        }

        private IEnumerator StopAfterClipHasFinishedPlaying()
        {
            // Remaining time is clip length minus current position; for example, a 12 s clip at
            // position 3 s waits 9 s. The realtime wait ignores Time.timeScale.
            float delay = _audioSource.clip != null ? (_audioSource.clip.length - _audioSource.time) : 0;
            yield return new WaitForSecondsRealtime(delay);

            StopClip();
            StopPlayerCoroutine();
        }

        private void StopPlayerCoroutine()
        {
            if(_playerCoroutine != null)
            {
                StopCoroutine(_playerCoroutine);
                _playerCoroutine = null;
            }
        }

        /// <summary>
        /// The overlay's current product; its Id selects the sample to request and play.
        /// </summary>
        private ProductDetailOverlayData Data
        {
            get { return _productDetailOverlay.Data; }
        }
    }
}
