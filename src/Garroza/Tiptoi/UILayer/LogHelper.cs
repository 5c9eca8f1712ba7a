/*
 * Raises Unity's default logger filter to Warning, so plain Debug.Log messages are dropped after
 * this call.
 */
using System;
using Object = UnityEngine.Object;

namespace Garroza.Tiptoi.UILayer
{
    public class LogHelper
    {
        public static void Initialize()
        {
            UnityEngine.Debug.unityLogger.filterLogType = UnityEngine.LogType.Warning;
        }
    }
}
