// Stand-in for the Windows window-procedure hook that enforces the minimum window size. There is no
// Windows window here: the call is logged and nothing is hooked.
using UnityEngine;

public static class WindowsWindowHandler
{
    public static void HookWndProc()
    {
        Debug.Log("WindowsWindowHandler: window procedure hook requested; no window to hook");
    }
}
