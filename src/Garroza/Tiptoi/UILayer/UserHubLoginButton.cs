/*
 * Keeps the login button selected when focus is lost because of a press inside the account widget.
 * OnDeselected checks what the latest press hit. If that object has an AccountWidgetMember
 * component, the deselect is held back and a per-frame callback waits for the left mouse button to
 * be released. On release, a raycast at the mouse position finds the release target. The deselect
 * is forwarded only when both press and release were on the logout button; otherwise the button is
 * selected again.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    public class UserHubLoginButton : UserHubRegionButton {
        [InjectedComponent(true)][SerializeField] private Button          _logoutButton;
        [InjectedComponent(true)][SerializeField] private GraphicRaycaster _raycaster;

        private GameObject _deselectMouseDownObject;
        private GameObject _deselectMouseUpObject;
        
        //
        // Callbacks
        //

        protected override void OnDeselected(BaseEventData data) {
            bool forwardDeselectEvent = true;
            PointerEventData latestPointerEventData = TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
            if (latestPointerEventData != null) {
                // With no pointer data or no pressed object, the deselect is forwarded as usual.
                if (latestPointerEventData.pointerPressRaycast.gameObject != null) {
                    if (latestPointerEventData.pointerPressRaycast.gameObject.GetComponent<AccountWidgetMember>() != null) {
                        forwardDeselectEvent = false;
                        _deselectMouseDownObject = latestPointerEventData.pointerPressRaycast.gameObject;
                        // Polling each frame is needed because the release happens after this
                        // deselect event has been handled.
                        UpdateManager.Instance.RegisterUpdateCallback(OnDeselectedUpdateCallback);
                    }
                }
            }
            if (forwardDeselectEvent) {
                onDeselectedCallback?.Invoke();
            }
        }

        private void OnAccountWidgetMemberMouseUp() {
            PointerEventData eventData = new PointerEventData(TiptoiEventSystem.Instance.EventSystem);
            eventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            _raycaster.Raycast(eventData, results);
            // Records the first object the raycaster hit, or null if it hit nothing.
            _deselectMouseUpObject = results.Count > 0 ? results[0].gameObject : null;
            // A press on the logout button that is released elsewhere counts as no logout press,
            // and selection is restored.
            if (_deselectMouseDownObject == _logoutButton.gameObject && _deselectMouseUpObject == _logoutButton.gameObject) {
                onDeselectedCallback?.Invoke();
            }
            else {
                SetSelected();
            }
            // Both records are cleared so the next deselect starts fresh.
            _deselectMouseDownObject = null;
            _deselectMouseUpObject = null;
        }

        private void OnDeselectedUpdateCallback() {
            if (Input.GetMouseButtonUp(0)) {
                // Deregistering before handling the release means it is handled exactly once.
                UpdateManager.Instance.DeregisterUpdateCallback(OnDeselectedUpdateCallback);
                OnAccountWidgetMemberMouseUp();
            }
        }
    }
}
