using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// This class has the meaning of extracting all platform specific segments with respect to app window attributes.
    /// </summary>
    public static class AppWindowController
    {
        // Initially, the app windows size and look is shaped by this function.
        public static void SetInitialWindowAttributes()
        {
            // Always start the app on a windowed, scaleable desktop window
            // Toggling the window in and out of full screen may lead to appliaction state issues
            Screen.fullScreen = false;

            // Workaround for frame rate related issues
            Application.targetFrameRate = 30;

            // Hook in wnd handler for Windows platform to extend minimum windows size
            if (Common.PlatformHelper.IsWindowsPlayer)
            {
                // Windows-only hook, done before the minimum size is applied below.
                WindowsWindowHandler.HookWndProc();
            }

            // Set windows size. Object is situated on project related position (TipToiController)
            TipToiBindings.SetApplicationWindowMinimumSize();
        }
    }
}
