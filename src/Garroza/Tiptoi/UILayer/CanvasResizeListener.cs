/*
 * Relays Unity's rect-transform resize notification to one stored callback, but only after Wake
 * has stored it and only until the application starts quitting, when forwarding stops for good.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
    public class CanvasResizeListener : MonoBehaviour
    {
        private bool _dispatchDimensionsEvent;
        private OnNotifyDimensionsChanged _onDimensionsChangedCallback;

        public void Wake(OnNotifyDimensionsChanged onDimensionsChangedCallback)
        {
            // Forwarding stays off until this runs, so resizes that happen during setup are
            // ignored.
            _dispatchDimensionsEvent = true;
            _onDimensionsChangedCallback = onDimensionsChangedCallback;
        }

        // Turns off when application is quitting
        public void OnRectTransformDimensionsChange()
        {
            if (!_dispatchDimensionsEvent)
            {
                return;
            }

            _onDimensionsChangedCallback?.Invoke();
            
        }

        public void OnApplicationQuit()
        {
            _dispatchDimensionsEvent = false;    
        }
    }
}
