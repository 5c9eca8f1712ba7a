/*
 * Fetches a URL in a coroutine run by the singleton component and writes the response body to a
 * file. DownloadAndSave only starts the coroutine and returns at once. Download polls the request
 * once per frame, reporting progress and checking for cancellation. Once the request is done, it
 * checks for network and HTTP errors, then creates the folder and writes the bytes. Results and
 * failures reach the caller only through the callbacks.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.Networking;

namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Downloads files (pictures, game files, audio, firmware, installer) into the local cache.
    /// </summary>
    public class Downloader : UnitySingleton<Downloader>
    {
        /// <summary>
        /// Private, so other code cannot construct it with new.
        /// </summary>
        private Downloader()
        {
        }

        /// <summary>
        /// Downloads url to targetDirPath + fileName, creating the folder, and hands the full path
        /// to onComplete. A failed transfer ends in NetworkErrorException, an error status in
        /// HttpErrorException, a cancel in OperationCanceledException.
        /// </summary>
        public void DownloadAndSave(string url, string targetDirPath, string fileName, OnComplete<string> onComplete,
            OnError onError, OnProgress onProgress = null, CancellationTokenSource cancel = null)
        {
            StartCoroutine(Download(url, targetDirPath, fileName, onComplete, onError, onProgress, cancel));
        }

        private IEnumerator Download(string url, string targetDirPath, string fileName, OnComplete<string> onComplete,
            OnError onError, OnProgress onProgress, CancellationTokenSource cancel)
        {
            Debug.Log($"Downloading \"{url}\" to \"{targetDirPath + fileName}\"");
            using (var request = UnityWebRequest.Get(url))
            {
                Communicator.InjectUserAgentInto(request);
                var async = request.SendWebRequest();
                // yield return null resumes the loop on the next frame.
                while (!request.isDone)
                {
                    // Cancellation is noticed only between frames and only while the request is
                    // still running.
                    if (cancel != null && cancel.IsCancellationRequested)
                    {
                        request.Abort();
                        onError?.Invoke(new OperationCanceledException("Download cancelled: " + url));
                        yield break;
                    }

                    onProgress?.Invoke(async.progress);
                    yield return null;
                }

                try
                {
                    if (request.isNetworkError)
                    {
                        throw new NetworkErrorException($"A network error occured: {request.error} ({url})");
                    }

                    // Only 200 counts as success; any other status, including other 2xx codes such
                    // as 204, becomes HttpErrorException.
                    if (request.responseCode != (long) HttpStatusCode.OK)
                    {
                        throw new HttpErrorException((HttpStatusCode) request.responseCode, $"Download of {url} failed: {request.error}");
                    }

                    Directory.CreateDirectory(targetDirPath);
                    // Plain concatenation, so targetDirPath must end with a separator: "cache/" +
                    // "a.png" gives "cache/a.png", while "cache" would give "cachea.png".
                    var path = targetDirPath + fileName;
                    File.WriteAllBytes(path, request.downloadHandler.data);
                    onProgress?.Invoke(1f);
                    onComplete?.Invoke(path);
                }
                catch (Exception e)
                {
                    // Also receives IO failures from creating the folder or writing the file, and
                    // any exception thrown by onProgress or onComplete.
                    onError?.Invoke(e);
                }
            }
        }
    }
}
