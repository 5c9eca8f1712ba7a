using System;
using System.Collections;
using System.IO;
using Garroza.Tiptoi.UILayer;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess {
    /// <summary>
    /// Scans all available drives, one drive per frame, to find the tiptoi drive.
    /// </summary>
    public static class PenAllDrivesInspector {
        static Coroutine Routine { get; set; }
        static DriveInfo[] AllDrives { get; set; }

        static Action<DriveInfo> CompleteCallback { get; set; }

        /// <summary>
        /// Calls the callback with the DriveInfo of the first drive that is (or seems to be) a tiptoi drive.
        /// Calls the callback with null when no tiptoi drive can be found.
        /// </summary>
        public static void SearchForTiptoiDrive(Action<DriveInfo> onComplete) {
            // A single shared search state; callers must wait for IsSearching to turn false before
            // starting again.
            if (IsSearching) {
                throw new InvalidOperationException("Forbidden: Cannot start a new search while another one is in progress.");
            }

            CompleteCallback = onComplete;
            StartSearching();
        }

        public static bool IsSearching {
            get { return Routine != null; }
        }

        static void StartSearching() {
            Routine = UpdateManager.Instance.StartCoroutine(SearchAllDrives());
        }

        static void StopSearching() {
            UpdateManager.Instance.StopCoroutine(Routine);
            Routine = null;
        }

        static void OnTiptoiFoundInDrive(DriveInfo drive) {
            StopSearching();
            ClearThenCallback(drive);
        }

        static void OnDriveNotFound() {
            StopSearching();
            ClearThenCallback(null);
        }

        /// <summary>
        /// The callback is cleared before it runs so that the callback can start a new search
        /// without tripping the IsSearching check.
        /// </summary>
        static void ClearThenCallback(DriveInfo drive) {
            var callback = CompleteCallback;
            CompleteCallback = null;
            callback(drive);
        }

        static IEnumerator SearchAllDrives() {
            // Snapshot of drives taken once per search; drives mounted later are only seen by the
            // next search.
            AllDrives = DriveInfo.GetDrives();
            
            foreach (var drive in AllDrives) {
                // Once a drive matches, SearchDrive stops this coroutine, so the loop doesn't
                // continue and OnDriveNotFound is not reached.
                SearchDrive(drive);
                // NOTE: Yield null to stop the for-loop for 1 frame
                yield return null;
            }

            OnDriveNotFound();
        }

        static void SearchDrive(DriveInfo drive) {
            if (PenDriveInspector.IsTiptoiDrive(drive)) {
                OnTiptoiFoundInDrive(drive);
            }
        }
    } // END class PenAllDrivesInspector
} // END namespace PenAccess
