/*
 * Reports the running platform from Application.platform. IsWindows and IsMac count both the
 * standalone player and the editor, while the Player variants exclude the editor.
 */
using UnityEngine;

namespace Garroza.Tiptoi.Common
{
    public static class PlatformHelper
    {
        public static OperatingSystem GetOperatingSystem()
        {
            // Any platform that is not Windows, Linux for example, is reported as MAC.
            if (IsWindows)
            {
                return OperatingSystem.WIN;
            }

            return OperatingSystem.MAC;
        }
        
        public static bool IsWindows => (Application.platform == RuntimePlatform.WindowsPlayer) ||
                                        (Application.platform == RuntimePlatform.WindowsEditor);
        
        public static bool IsMac => (Application.platform == RuntimePlatform.OSXPlayer) ||
                                    (Application.platform == RuntimePlatform.OSXEditor);

        public static bool IsWindowsPlayer => (Application.platform == RuntimePlatform.WindowsPlayer);
        
        public static bool IsMacPlayer => (Application.platform == RuntimePlatform.OSXPlayer);
    }
}
