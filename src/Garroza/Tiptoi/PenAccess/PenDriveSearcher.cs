/*
 * Finds the drive holding the pen log file, checking the drive that last had it before scanning
 * every drive frame by frame through PenAllDrivesInspector. Each search clears DriveWithPenLogFile
 * first and reports through the callback given to Wake, so Wake must run before searching.
 * Repeated mode chains searches in a coroutine and waits for each full scan to end, plus one
 * second, before starting the next.
 */
using System;
using System.Collections;
using System.IO;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess {
    public class PenDriveSearcher {
        const float UPDATE_INTERVAL_SECONDS = 1.0f;

        Action _searchCompleteCallback;

        public void Wake(Action searchCompleteCallback) {
            UpdateSeconds = new WaitForSeconds(UPDATE_INTERVAL_SECONDS);
            _searchCompleteCallback = searchCompleteCallback;
        }

        /// <summary>
        /// Searches once for the pen.
        /// </summary>
        public void SearchForPenOnce() {
            // During a full scan this stays null, so HasPenDrive reads false until the scan
            // reports back.
            DriveWithPenLogFile = null;
            SearchForPenInCachedDrive();

            if (HasPenDrive) {
                ResolveSearch();
                return;
            }

            // PenAllDrivesInspector throws if a scan is already running, so a new search must not
            // start before the previous one resolves.
            PenAllDrivesInspector.SearchForTiptoiDrive(drive => {
                DriveWithPenLogFile = drive;
                ResolveSearch();
            });
        }

        void ResolveSearch() {
            if (HasPenDrive) {
                // The cache is replaced only on success; a failed search keeps the old drive so it
                // is tried first next time.
                CachedDriveWithPenLogFile = DriveWithPenLogFile;
            }

            _searchCompleteCallback?.Invoke();
        }

        /// <summary>
        /// Starts searching the pen periodically.
        /// </summary>
        public void StartSearchingRepeatedly() {
            if (InspectionCoroutine == null) {
                InspectionCoroutine = UpdateManager.Instance.StartCoroutine(SearchRepeatedly());
            }
        }

        /// <summary>
        /// Stop searching the pen.
        /// </summary>
        public void StopSearchingRepeatedly() {
            if (InspectionCoroutine == null) {
                return;
            }

            UpdateManager.Instance.StopCoroutine(InspectionCoroutine);
            InspectionCoroutine = null;
        }

        IEnumerator SearchRepeatedly() {
            while (true) {
                yield return SearchOnceAndWaitForCompletion();
                // The WaitForSeconds instance is created once in Wake and reused for every cycle.
                yield return UpdateSeconds;
            }
        }

        IEnumerator SearchOnceAndWaitForCompletion() {
            SearchForPenOnce();

            // A cached-drive hit finishes synchronously, so this loop exits at once. Otherwise it
            // waits until the scan has stopped, by which point its callback has already run.
            while (PenAllDrivesInspector.IsSearching) {
                yield return null;
            }
        }

        void SearchForPenInCachedDrive() {
            if (CachedDriveWithPenLogFile == null) {
                return;
            }

            if (PenDriveInspector.IsTiptoiDrive(CachedDriveWithPenLogFile)) {
                DriveWithPenLogFile = CachedDriveWithPenLogFile;
            }
        }

        Coroutine InspectionCoroutine { get; set; }
        WaitForSeconds UpdateSeconds { get; set; }

        public DriveInfo DriveWithPenLogFile { get; private set; }

        DriveInfo CachedDriveWithPenLogFile { get; set; }

        public bool HasPenDrive {
            get { return DriveWithPenLogFile != null; }
        }

        public string PenDrivePath {
            get {
                var path = "";

                if (DriveWithPenLogFile != null) {
                    // On Mac a slash is appended to the drive name, matching GetFullLogFilePath;
                    // with no drive the path stays empty.
                    path = PlatformHelper.IsMac ? DriveWithPenLogFile.Name + "/" : DriveWithPenLogFile.Name;
                }
                return path;
            }
        }
    }
}
