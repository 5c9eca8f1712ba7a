/*
 * Tracks whether a tiptoi pen drive is present and whether a usable Pen could be read from it, and
 * turns each completed drive search into events. PenDriveSearcher calls OnSearchComplete after
 * every search, whether single or repeated. That handler first compares drive presence with the
 * previous search, then builds or drops the Pen, then runs any pending one-shot callback. A pen
 * whose log file fails to load is kept as an unresolved error, and no new read is tried until its
 * drive disappears. Wake must run before any other member, because every drive property reads the
 * searcher it creates.
 */
using System;
using System.IO;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess {
    /// <summary>
    /// Offers access to the currently connected pen (or no pen when none is connected).
    /// </summary>
    public static class PenConnection {

        public static Optional<Pen> CurrentPen { get; private set; }

        /// <summary>
        /// Returns the cached drive that was found to contain the pen log file.
        /// Do not change this instance directly. Create a new one and replace this one.
        /// </summary>
        public static DriveInfo DriveWithPenLogFile {
            get { return _penDriveSearcher.DriveWithPenLogFile; }
        }

        public static bool HasPenDrive {
            get { return _penDriveSearcher.HasPenDrive; }
        }

        public static string PenDrivePath {
            get { return _penDriveSearcher.PenDrivePath; }
        }

        /// <summary>
        /// True from a failed pen read until that drive is lost. While it is true, FetchPen returns
        /// Empty instead of reading the log file again.
        /// </summary>
        public static bool HasUnresolvedFaultyPenError {
            get { return _unresolvedFaultyPenError.IsPresent; }
        }

        public static event Action OnDriveFound;
        public static event Action OnDriveLost;

        public static event Action<Pen> OnValidPenConnected;
        public static event Action OnValidPenDisconnected;

        public static event Action<Exception> OnFaultyPenConnected;
        public static event Action OnFaultyPenDisconnected;

        /// <summary>
        /// One-shot callback for SearchForPenOnce; it is cleared before it runs.
        /// </summary>
        static Action _searchOnceCompleteCallback;

        static PenDriveSearcher _penDriveSearcher;

        static Optional<Exception> _unresolvedFaultyPenError;

        /// <summary>
        /// Drive presence seen at the end of the previous search. It starts false, so the first
        /// search that finds a drive raises OnDriveFound.
        /// </summary>
        static bool _hadPenDrive;

        public static void Wake() {
            _penDriveSearcher = new PenDriveSearcher();
            CurrentPen = Optional<Pen>.Empty();
            _unresolvedFaultyPenError = Optional<Exception>.Empty();
            _penDriveSearcher.Wake(OnSearchComplete);
        }

        /// <summary>
        /// The callback fires after the next search to complete, which may be a repeated one. A hit
        /// on the cached drive resolves synchronously, so the field must be set before the search
        /// starts.
        /// </summary>
        public static void SearchForPenOnce(Action completeCallback) {
            _searchOnceCompleteCallback = completeCallback;
            _penDriveSearcher.SearchForPenOnce();
        }

        public static void StartSearchingRepeatedly() {
            _penDriveSearcher.StartSearchingRepeatedly();
        }

        public static void StopSearchingRepeatedly() {
            _penDriveSearcher.StopSearchingRepeatedly();
        }

        /// <summary>
        /// Drive events go out before pen events, and the one-shot callback runs last so it sees
        /// the updated CurrentPen.
        /// </summary>
        static void OnSearchComplete() {
            HandleDriveChange();
            HandlePenConnectionChange();
            HandleSearchOnceCallback();
        }

        static void HandleSearchOnceCallback() {
            if (_searchOnceCompleteCallback == null) {
                return;
            }

            // Copying and clearing first lets the callback start another SearchForPenOnce without
            // its new callback being wiped.
            var callback = _searchOnceCompleteCallback;
            _searchOnceCompleteCallback = null;
            callback();
        }

        static void HandleDriveChange() {
            if (_hadPenDrive != HasPenDrive) {
                // The faulty-pen state is cleared only when its drive goes away, so a later
                // reconnect gets a fresh read attempt.
                if (!HasPenDrive && HasUnresolvedFaultyPenError) {
                    DispatchFaultyPenDisconnectedEvent();
                }

                DispatchDriveChangeEvent();
            }

            _hadPenDrive = HasPenDrive;
        }

        static void DispatchDriveChangeEvent() {
            if (HasPenDrive) {
                OnDriveFound?.Invoke();
            }
            else {
                OnDriveLost?.Invoke();
            }
        }

        static void HandlePenConnectionChange() {
            var hadValidPen = CurrentPen.IsPresent;

            // A fetch happens only when drive and pen presence disagree. A lost drive with a pen
            // present yields Empty and a disconnect event; a present drive without a pen tries a
            // read. With a faulty error pending, that disagreement persists on every search, but
            // FetchPen keeps returning Empty without rereading.
            if (HasPenDrive != CurrentPen.IsPresent) {
                CurrentPen = FetchPen();
            }

            if (CurrentPen.IsPresent != hadValidPen) {
                DispatchPenConnectionChangeEvent();
            }
        }

        static Optional<Pen> FetchPen() {
            if (!HasPenDrive || HasUnresolvedFaultyPenError) {
                return Optional<Pen>.Empty();
            }
            if (!CurrentPen.IsPresent) {
                return ConstructPenFromUsb();
            }
            return CurrentPen;
        }

        static Optional<Pen> ConstructPenFromUsb() {
            try {
                // Any exception from reading, parsing, repairing or updating lands in the catch
                // below, so a failed read does not propagate out of the search.
                var pen = Pen.FromLogFile(PenLogFileReader.ReadFrom(PenDriveInspector.GetFullLogFilePath(DriveWithPenLogFile)));
                pen.RepairLanguageFileIfBroken();
                pen.UpdateVolatileData();

                Debug.Log(String.Format("Found tiptoi pen={0}", pen));
                return Optional<Pen>.Of(pen);
            }
            catch (Exception e) {
                Debug.LogError(e);
                // Only the faulty event is raised here; CurrentPen stays Empty, so no valid-pen
                // event follows.
                DispatchFaultyPenConnectedEvent(e);
                return Optional<Pen>.Empty();
            }
        }

        static void DispatchPenConnectionChangeEvent() {
            if (CurrentPen.IsPresent) {
                OnValidPenConnected?.Invoke(CurrentPen.Get());
            }
            else {
                OnValidPenDisconnected?.Invoke();
            }
        }

        static void DispatchFaultyPenConnectedEvent(Exception e) {
            _unresolvedFaultyPenError = Optional<Exception>.Of(e);
            OnFaultyPenConnected?.Invoke(e);
        }

        static void DispatchFaultyPenDisconnectedEvent() {
            _unresolvedFaultyPenError = Optional<Exception>.Empty();
            OnFaultyPenDisconnected?.Invoke();
        }
    } // END class PenConnection
} // END namespace PenAccess
