// Stand-in for the native plug-in bridge: the embedded shop web view, the mouse cursor, the minimum
// window size and ejecting the pen drive. Nothing is drawn here: each call is logged and the app goes
// on; ejecting unmounts the pen's drive. The web view shows no page, so a checkout in it is never paid.
using System;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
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
    /// Ejects the pen: unmounts the drive that holds the pen's log file (every mount stacked on its path, as
    /// stubs/pen/unplug does) and answers whether that worked.
    /// </summary>
    public static void UnmountTiptoiDrive(Action<bool> onDone)
    {
        var drive = DriveInfo.GetDrives().FirstOrDefault(d => File.Exists(Path.Combine(d.Name, ".tiptoi.log")));
        var ejected = drive != null && Unmount(drive.Name);
        Log("eject pen drive " + (drive != null ? drive.Name : "(no pen drive)") + (ejected ? ": unmounted" : ": failed"));
        onDone?.Invoke(ejected);
    }

    private static bool Unmount(string path)
    {
        while (DriveInfo.GetDrives().Any(d => d.Name == path))
        {
            using var umount = Process.Start(new ProcessStartInfo("umount", path) { RedirectStandardError = true });
            var error = umount.StandardError.ReadToEnd();
            umount.WaitForExit();
            if (umount.ExitCode != 0)
            {
                Log("umount " + path + ": " + error.Trim());
                return false;
            }
        }

        return true;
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
