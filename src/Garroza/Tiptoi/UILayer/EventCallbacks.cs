using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// Forwards select, deselect and submit events from the event system.
    /// </summary>
    public delegate void BaseEventCallback(BaseEventData eventData);

    /// <summary>
    /// Forwards move events (arrow keys) from the event system.
    /// </summary>
    public delegate void AxisEventCallback(AxisEventData eventData);
}
