using System;
using UnityEngine;

namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// Turns "major.minor.patch" into an int that orders like the version: each part takes three
    /// digits, so "4.12.3" is 4012003. Missing parts count as 0.
    /// </summary>
    public static class VersionHelper
    {
        private const int PART_LIMIT = 1000;
        private const int PART_COUNT = 3;

        /// <summary>
        /// The running app's version.
        /// </summary>
        public static string Version => Application.version;

        /// <summary>
        /// One to three dot-separated numbers, each below 1000.
        /// </summary>
        public static bool VersionIsParsable(string version)
        {
            return TryParse(version, out _);
        }

        /// <summary>
        /// Throws FormatException when the version is not parsable.
        /// </summary>
        public static int VersionToInt(string version)
        {
            if (!TryParse(version, out int value))
            {
                throw new FormatException("Version=" + version + " cannot be parsed.");
            }

            return value;
        }

        public static int VersionToInt()
        {
            return VersionToInt(Version);
        }

        public static string VersionToString(int version)
        {
            return (version / (PART_LIMIT * PART_LIMIT)) + "." + (version / PART_LIMIT % PART_LIMIT) + "." + (version % PART_LIMIT);
        }

        private static bool TryParse(string version, out int value)
        {
            value = 0;
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }

            string[] parts = version.Trim().Split('.');
            if (parts.Length > PART_COUNT)
            {
                return false;
            }

            for (int i = 0; i < PART_COUNT; i++)
            {
                int part = 0;
                if (i < parts.Length && (!IsDigits(parts[i]) || !int.TryParse(parts[i], out part) || part >= PART_LIMIT))
                {
                    return false;
                }

                value = value * PART_LIMIT + part;
            }

            return true;
        }

        private static bool IsDigits(string text)
        {
            if (text.Length == 0)
            {
                return false;
            }

            foreach (char c in text)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }
    }
}
