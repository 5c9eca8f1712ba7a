/*
 * A Unity UI Button whose pointer, selection, submit and move handlers each run the Button's own
 * behavior and then pass the same event data to an optional callback. SwallowEvents switches off
 * the Button part but leaves the callbacks running, so owners such as LinkButton or a subclass can
 * react to input without the built-in click handling or visual transitions. Callbacks are set
 * through write-only properties, one per event. Each state change is also reported to
 * SelectionStateCallback and kept in LastSelectionState. Helpers test whether a given pointer is
 * hovering over or pressing this button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
	public class ForwardingButton : Button
	{
		/// <summary>
		/// One delegate per event; setting a property replaces the previous one, and null turns
		/// that forwarding off.
		/// </summary>
		private PointerEventCallback _pointerClickCallback;
		private PointerEventCallback _pointerDownCallback;
		private PointerEventCallback _pointerUpCallback;
		private PointerEventCallback _pointerEnterCallback;
		private PointerEventCallback _pointerExitCallback;
		private BaseEventCallback _selectCallback;
		private BaseEventCallback _deselectCallback;
		private BaseEventCallback _submitCallback;
		private AxisEventCallback _moveCallback;
        private SelectionStateCallback _selectionStateCallback;

        /// <summary>
        /// When true, every override below skips the base Button call, so no onClick and no
        /// built-in color or sprite transition happens, yet the callbacks still run.
        /// </summary>
        private bool _swallowEvents;
        private int _lastSelectionState;

		/// <summary>
		/// The base call comes first and the callback second, so a callback sees the button after
		/// its own click handling.
		/// </summary>
		public override void OnPointerClick(PointerEventData eventData)
		{
			if(!_swallowEvents)
			{
				base.OnPointerClick(eventData);
			}

			if(_pointerClickCallback != null)
			{
				_pointerClickCallback(eventData);
			}
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnPointerDown(eventData);
			}
			
			if(_pointerDownCallback != null)
			{
				_pointerDownCallback(eventData);
			}
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnPointerUp(eventData);
			}
			
			if(_pointerUpCallback != null)
			{
				_pointerUpCallback(eventData);
			}
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnPointerEnter(eventData);
			}
			
			if(_pointerEnterCallback != null)
			{
				_pointerEnterCallback(eventData);
			}
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnPointerExit(eventData);
			}
			
			if(_pointerExitCallback != null)
			{
				_pointerExitCallback(eventData);
			}
		}

		public override void OnSelect(BaseEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnSelect(eventData);
			}
			
			if(_selectCallback != null)
			{
				_selectCallback(eventData);
			}
		}
		
		public override void OnDeselect(BaseEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnDeselect(eventData);
			}
			
			if(_deselectCallback != null)
			{
				_deselectCallback(eventData);
			}
		}

		public override void OnSubmit(BaseEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnSubmit(eventData);
			}
			
			if(_submitCallback != null)
			{
				_submitCallback(eventData);
			}
		}

		public override void OnMove(AxisEventData eventData)
		{
			if (!_swallowEvents)
			{
				base.OnMove(eventData);
			}
			
			if(_moveCallback != null)
			{
				_moveCallback(eventData);
			}
		}

        /// <summary>
        /// Selectable calls this on each state change. The state is forwarded as an int and stored
        /// even when events are swallowed, so LastSelectionState follows the real state though
        /// nothing is drawn for it.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            if (!_swallowEvents)
            {
                base.DoStateTransition(state, instant);
            }

            if (_selectionStateCallback != null)
            {
                _selectionStateCallback((int)state, instant);
            }

            _lastSelectionState = (int)state;
        }

        /// <summary>
        /// Reads the latest pointer data from the shared TiptoiEventSystem's input module, so the
        /// two checks below can be used outside an event handler.
        /// </summary>
        public PointerEventData GetLatestPointerEventData()
        {
            return TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
        }

        /// <summary>
        /// True only if the pointer's hovered list includes this button's GameObject; null data or
        /// a null list yields false.
        /// </summary>
        public bool PointerIsHovering(PointerEventData eventData)
        {
            return eventData != null && eventData.hovered != null && eventData.hovered.Contains(gameObject);
        }

        /// <summary>
        /// True only while this GameObject is the one the pointer pressed, which can still hold
        /// after the pointer has moved off the button and back.
        /// </summary>
        public bool PointerIsPressed(PointerEventData eventData)
        {
            return eventData != null && eventData.pointerPress != null && eventData.pointerPress == gameObject;
        }

		public PointerEventCallback PointerClickCallback
		{
			set { _pointerClickCallback = value; }
		}
		
		public PointerEventCallback PointerDownCallback
		{
			set { _pointerDownCallback = value; }
		}
		
		public PointerEventCallback PointerUpCallback
		{
			set { _pointerUpCallback = value; }
		}
		
		public PointerEventCallback PointerEnterCallback
		{
			set { _pointerEnterCallback = value; }
		}
		
		public PointerEventCallback PointerExitCallback
		{
			set { _pointerExitCallback = value; }
		}

		public BaseEventCallback SelectCallback
		{
			set { _selectCallback = value; }
		}
		
		public BaseEventCallback DeselectCallback
		{
			set { _deselectCallback = value; }
		}
		
		public BaseEventCallback SubmitCallback
		{
			set { _submitCallback = value; }
		}
		
		public AxisEventCallback MoveCallback
		{
			set { _moveCallback = value; }
		}

        public SelectionStateCallback SelectionStateCallback
        {
            set
            {
                _selectionStateCallback = value;
            }
        }

        public bool SwallowEvents
        {
            get
            {
                return _swallowEvents;
            }

            set
            {
                _swallowEvents = value;
            }
        }

        /// <summary>
        /// The last SelectionState passed to DoStateTransition, cast to int; 0 before any
        /// transition.
        /// </summary>
        public int LastSelectionState
        {
            get
            {
                return _lastSelectionState;
            }
        }
	}
}
