// Stand-in for the native plug-in bridge: the embedded shop web view, the mouse cursor, the minimum
// window size and ejecting the pen drive. Nothing is drawn or unmounted here: each call is logged
// and the app goes on. The web view shows no page, so a checkout in it is never paid.
using System;
using UnityEngine;

public static class TipToiBindings
{
    private static bool _webViewExists;

    public static void Initialize()
    {
        Log("initialized");
    }

    public static void SetApplicationWindowMinimumSize()
    {
        Log("minimum window size set");
    }

    /// <summary>
    /// Takes the app's cursor kind as any enum, since the bridge knows no app types.
    /// </summary>
    public static void SetCursor(Enum cursor)
    {
        Log("cursor " + cursor);
    }

    /// <summary>
    /// Answers at once that the drive was ejected; the drive itself stays mounted.
    /// </summary>
    public static void UnmountTiptoiDrive(Action<bool> onDone)
    {
        Log("eject pen drive: reported as done");
        onDone?.Invoke(true);
    }

    public static void CreateWebView(Transform container, Vector4 margins)
    {
        _webViewExists = true;
        Log("web view created in " + (container != null ? container.name : "no container") + ", margins " + margins);
    }

    /// <summary>
    /// Logs the address only; the authorization is not logged.
    /// </summary>
    public static void ShowWebView(string url, string authorization)
    {
        if (!_webViewExists)
        {
            Debug.LogWarning("TipToiBindings: web view shown before it was created");
        }

        Log("web view shows " + url + (string.IsNullOrEmpty(authorization) ? "" : " (signed in)") +
            "; no page is loaded, so nothing is bought");
    }

    public static void DestroyWebView(bool forceDestroy = false)
    {
        if (_webViewExists || forceDestroy)
        {
            Log("web view destroyed" + (forceDestroy ? " (forced)" : ""));
        }

        _webViewExists = false;
    }

    public static void UpdateWebViewLayoutOnDpiChange(float dpiFactor, Vector4 margins)
    {
        Log("web view layout for dpi factor " + dpiFactor + ", margins " + margins);
    }

    private static void Log(string message)
    {
        Debug.Log("TipToiBindings: " + message);
    }
}
