/*
 * Defines a callback that receives pointer event data, plus enums for click phase and
 * shopping-cart lock mode.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer {
    public delegate void PointerEventCallback(PointerEventData eventData);

    public enum PointerClickData {
        None,
        Up,
        Down
    }

    public enum ShoppingCartLockMode {
        Unlocked,
        Standard,
        Audio
    }
}
