/*
 * Makes the input module's last pointer data for pointer id -1, the left mouse button, publicly
 * readable.
 */
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class StandaloneInputModuleExtension : StandaloneInputModule
    {
        public PointerEventData GetLatestPointerEventData()
        {
            return base.GetLastPointerEventData(-1);
        }
    }
}
