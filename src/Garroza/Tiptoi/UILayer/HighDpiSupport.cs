/*
 * Chooses a UI scale from the window size and the display's resolution and DPI, and re-checks it
 * every frame through UpdateManager. When the scale changes, it writes the new value to every
 * registered CanvasScaler, the 3D background's sound waves and the web view layout. At most every
 * half second it also resizes a window that is smaller than the minimum for the current scale or
 * larger than the display. Wake stores these targets and registers the callback, so it must run
 * before any check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public static class HighDpiSupport
    {
        /// <summary>
        /// This is the Time.time before which size checks are skipped. Starting at 0 lets the first
        /// call check at once.
        /// </summary>
        private static float _nextScreensizeCheck = 0;

        private static CanvasScaler[] _canvasScalers;
        private static Background3DViewController _background3DViewController;

        /// <summary>
        /// The scale starts at 1, so a first GetScale result of 1 triggers no update.
        /// </summary>
        private static float _currentScale = 1.0f;

        public static void Wake(Background3DViewController background, params CanvasScaler[] canvasScalers)
        {
            _canvasScalers = canvasScalers;
            _background3DViewController = background;
            UpdateManager.Instance.RegisterUpdateCallback(CheckDpiChange);
        }

        private static void CheckDpiChange()
        {
            float scale = GetScale();
            if(scale != _currentScale)
            {
                _currentScale = scale;
                foreach (CanvasScaler canvasScaler in _canvasScalers)
                {
                    canvasScaler.scaleFactor = _currentScale;
                }
                _background3DViewController.SetScale(_currentScale);
                // The web view never gets less than 1, so the 0.5 and 0.75 scales reach it as 1.
                WebViewController.UpdateLayoutOnDpiChange(Mathf.Max(1.0f, _currentScale));
            }
            // This runs every frame whether or not the scale changed; the half-second throttle
            // lives inside CheckScreensize.
            CheckScreensize(_currentScale);
        }

        private static void CheckScreensize(float scale)
        {
            if (Time.time < _nextScreensizeCheck)
            {
                return;
            }
            _nextScreensizeCheck = Time.time + 0.5f;

            // The minimum window is 1000 x 600 times the scale. For example, scale 0.75 gives 750
            // x 450 and scale 2 gives 2000 x 1200.
            int minWidth = Mathf.CeilToInt(1000 * scale);
            int minHeight = Mathf.CeilToInt(600 * scale);

            if (Screen.width < minWidth || Screen.height < minHeight)
            {
                Screen.SetResolution(minWidth, minHeight, FullScreenMode.Windowed);
                // The early return leaves the oversize check for a later interval.
                return;
            }

            Resolution currentResolution = Screen.currentResolution;
            if (Screen.width > currentResolution.width || Screen.height > currentResolution.height)
            {
                Screen.SetResolution(currentResolution.width, currentResolution.height, FullScreenMode.Windowed);
            }

        }

        public static float GetScale()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            // Small windows get a reduced scale. For example, 800x500 gives 0.75, while 700x500 or
            // 900x400 gives 0.5, because either side below its threshold is enough.
            if (screenWidth < 1000 || screenHeight < 600)
            {
                if (screenWidth < 750 || screenHeight < 450)
                {
                    return 0.5f;
                }
                return 0.75f;
            }

            Resolution currentResolution = Screen.currentResolution;

            // The 4K test uses the display resolution rather than the window size, and all three
            // conditions must hold. Unity reports Screen.dpi as 0 when it is unknown, so such
            // displays stay at scale 1.
            bool isDisplay4K = currentResolution.width > 2000 && currentResolution.height > 1200 && Screen.dpi > 140;
            if (isDisplay4K)
            {
                return 2;
            }

            return 1;
        }

    }
}
