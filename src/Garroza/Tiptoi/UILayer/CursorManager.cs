/*
 * Picks the cursor shape from what lies under the pointer: the OS decides over an open web view
 * overlay, a text cursor shows over a TMP input field, and an arrow shows everywhere else. Init
 * must run after the event system exists, because it caches that system's input module for raycast
 * lookups. Except on Windows, it also registers UpdateCursor as a recurring update callback. Every
 * assignment to CurrentCursor goes through one setter, which forwards the shape to the native
 * bindings unless the shape is DeterminedByOS.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer;

namespace Garroza.Tiptoi.UILayer
{
    public class CursorManager : MonoBehaviour
    {
        private static CursorManager _instance;

        private StandaloneInputModuleExtension _inputModule;
        private CursorKind _currentCursor;

        public void Init()
        {
            _inputModule = TiptoiEventSystem.Instance.InputModule;
            CurrentCursor = CursorKind.Arrow;

            // On Windows UpdateCursor is not registered here, so the cursor keeps the Arrow set
            // above unless other code calls UpdateCursor.
            if (PlatformNeedsCursorUpdateRoutine)
            {
                UpdateManager.Instance.RegisterUpdateCallback(UpdateCursor);
            }

            // This only logs a warning; the setter still calls the binding on every change.
            if (!PlatformSupportsCursorModification)
            {
                Debug.LogWarning($"Cursor modification doesn't work in this environment.");
            }
        }

        bool PlatformNeedsCursorUpdateRoutine => !PlatformHelper.IsWindows;

        bool PlatformSupportsCursorModification => PlatformHelper.IsMac || PlatformHelper.IsWindowsPlayer;

        public void UpdateCursor()
        {
            // The web view check runs first, so an input field underneath an open web view never
            // switches the cursor to Text.
            if (CursorIsWithinWebViewBounds())
            {
                CurrentCursor = CursorKind.DeterminedByOS;
                return;
            }

            var gameObject = GetGameObjectBelowCursor();
            if (GameObjectHasInputField(gameObject))
            {
                CurrentCursor = CursorKind.Text;
                return;
            }

            CurrentCursor = CursorKind.Arrow;
        }

        public CursorKind CurrentCursor
        {
            get { return _currentCursor; }
            private set
            {
                _currentCursor = value;
                // DeterminedByOS sends nothing to the bindings, which leaves the OS (or the web
                // view) in charge of the pointer shape.
                if (CurrentCursorOverridesOSCursor())
                {
                    TipToiBindings.SetCursor(_currentCursor);
                }
            }
        }

        private bool CurrentCursorOverridesOSCursor()
        {
            return _currentCursor != CursorKind.DeterminedByOS;
        }

        private GameObject GetGameObjectBelowCursor()
        {
            var eventData = _inputModule.GetLatestPointerEventData();
            // Before any pointer event exists this returns null, and GameObjectHasInputField
            // treats null as false, so UpdateCursor falls through to Arrow.
            if (eventData is null) return null;
            return eventData.pointerCurrentRaycast.gameObject;
        }

        private bool CursorIsWithinWebViewBounds()
        {
            if (MainUI.Instance.IsContentOverlayShown(ContentOverlayKind.WebView))
            {
                var webViewOverlay = MainUI.Instance.ActiveOverlay;
                // The screen-space mouse position is converted into the overlay's local space
                // before the bounds test, because Contains works in local coordinates.
                var mousePosition = webViewOverlay.GetScreenPointInLocal(Input.mousePosition);
                return webViewOverlay.Contains(mousePosition);
            }

            return false;
        }

        private bool GameObjectHasInputField(GameObject gameObject)
        {
            if (gameObject == null) { return false; }
            return gameObject.GetComponent<TMPro.TMP_InputField>() != null;
        }

        /// <summary>
        /// Instance stays null until this is called, so callers that run earlier get null.
        /// </summary>
        public void DeclareAsSingleton()
        {
            _instance = this;
        }

        public static CursorManager Instance => _instance;
    }
}
