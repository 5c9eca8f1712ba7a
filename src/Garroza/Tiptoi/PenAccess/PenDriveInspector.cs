using System;
using System.IO;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess {
    /// <summary>
    /// Connection detection logic (tiptoi pen connected?).
    /// </summary>
    public static class PenDriveInspector {

        /// <summary>
        /// Presence and readability of this file is what identifies a pen drive.
        /// </summary>
        const string TIPTOI_LOG_FILE_NAME = ".tiptoi.log";

        /// <summary>
        /// Returns true when the given drive holds a readable tiptoi log file.
        /// </summary>
        public static bool IsTiptoiDrive(DriveInfo drive) {
            try {
                var logFile = GetFullLogFilePath(drive);

                if (!File.Exists(logFile)) {
                    return false;
                }

                try {
                    // Reads the whole file only to prove access; a locked file returns false
                    // instead of matching.
                    File.ReadAllBytes(logFile);
                    return true;
                }
                catch (UnauthorizedAccessException) {
                    // Drive possibly occupied by other program.
                }

                return false;
            }
            catch (Exception e) {
                // IOException is expected for removable or not ready drives and is not logged.
                TryLogUnknownExceptions(e);
                return false;
            }
        }


        /// <summary>
        /// Returns the full path to the tiptoi log file. Does not check if the file does exist.
        /// </summary>
        public static string GetFullLogFilePath(DriveInfo drive) {
            // On Mac drive.Name lacks a trailing separator, so one is added; elsewhere the name is
            // used as is.
            return PlatformHelper.IsMac ? drive.Name + "/" + TIPTOI_LOG_FILE_NAME : drive.Name + TIPTOI_LOG_FILE_NAME;
        }

        static void TryLogUnknownExceptions(Exception ex) {
            if (!(ex is IOException)) {
                Debug.LogError(ex.Message);
            }
        }
    } // END class PenDriveInspector
} // END namespace PenAccess
