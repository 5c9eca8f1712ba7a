/*
 * Base for the user hub buttons. Wake routes the ForwardingButton's select and deselect events to
 * overridable handlers, which call the optional callbacks. Subclasses can override the handlers to
 * hold back or delay these callbacks. Click listeners are added one at a time and removed all
 * together.
 */
using System;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    public class UserHubRegionButton : UserHubRegionPart {
        [InjectedComponent(true)][UnityEngine.SerializeField] protected ForwardingButton button;
        protected System.Action onSelectedCallback;
        protected System.Action onDeselectedCallback;

        //
        // Callbacks
        //

        public virtual void Wake() {
            button.SwallowEvents = false;
            button.SelectCallback = OnSelected;
            button.DeselectCallback = OnDeselected;
        }

        public void SetSelected() {
            // Selecting through code also fires the select event and therefore OnSelected.
            button.Select();
        }

        protected virtual void OnSelected(BaseEventData data) {
            onSelectedCallback?.Invoke();
        }

        protected virtual void OnDeselected(BaseEventData data) {
            onDeselectedCallback?.Invoke();
        }

        public void RegisterOnClickCallback(OnButtonClick onButtonClick) {
            // The listener is a new delegate wrapping Invoke, so it cannot be removed on its own;
            // DeregisterOnClickCallback clears it together with every other listener.
            button.onClick.AddListener(onButtonClick.Invoke);
        }

        public void DeregisterOnClickCallback() {
            button.onClick.RemoveAllListeners();
        }

        //
        // Public Interface
        //

        public Action OnSelectedCallback {
            get => onSelectedCallback;
            set => onSelectedCallback = value;
        }

        public Action OnDeselectedCallback {
            get => onDeselectedCallback;
            set => onDeselectedCallback = value;
        }

        public ForwardingButton Button => button;
    }
}
