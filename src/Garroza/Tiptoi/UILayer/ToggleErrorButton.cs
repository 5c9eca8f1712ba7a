/*
 * A toggle button with an extra error state. Each recalculation clears all animator triggers, then
 * picks exactly one: disabled first, then error, then hover or pressed, then normal, using the
 * TOGGLE_ variant while toggled. The chosen trigger is remembered and sent again on enable.
 * SetHasError stores the flag and message and recalculates at once.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ToggleErrorButton : ToggleButton
    {
        private const string ERROR_TRIGGER = "Error";
        private const string TOGGLE_ERROR_TRIGGER = "ToggleError";

        private string _latestTrigger;
        private bool _hasError;

        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _errorTextMesh;

        protected override void ResetAnimationTriggers()
        {
            // Triggers are touched only while the animator is active and has a controller.
            if (buttonAnimator.isActiveAndEnabled && buttonAnimator.runtimeAnimatorController != null)
            {
                buttonAnimator.ResetTrigger(NORMAL_TRIGGER);
                buttonAnimator.ResetTrigger(HOVER_TRIGGER);
                buttonAnimator.ResetTrigger(PRESSED_TRIGGER);
                buttonAnimator.ResetTrigger(DISABLED_TRIGGER);
                buttonAnimator.ResetTrigger(ERROR_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_NORMAL_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_HOVER_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_PRESSED_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_ERROR_TRIGGER);
            }
        }

        protected override string RecalculateAnimation(PointerEventData eventData = null, PointerClickData clickData = PointerClickData.None)
        {
            // With no event data, the button's last pointer event decides whether the pointer is
            // hovering.
            if (eventData == null)
            {
                eventData = button.GetLatestPointerEventData();
            }

            // Clearing every trigger first leaves only the one set below pending.
            ResetAnimationTriggers();

            string trigger = "";

            // Precedence example: an interactable, toggled button with an error and a hovering
            // pointer yields "ToggleError", because the error branch comes before hover.
            if (!button.IsInteractable())
            {
                trigger = isToggled ? TOGGLE_DISABLED_TRIGGER : DISABLED_TRIGGER;
            }
            else if (GetHasError())
            {
                trigger = isToggled ? TOGGLE_ERROR_TRIGGER : ERROR_TRIGGER;
            }
            else if (button.PointerIsHovering(eventData))
            {
                if (clickData == PointerClickData.None)
                {
                    trigger = isToggled ? TOGGLE_HOVER_TRIGGER : HOVER_TRIGGER;
                }
                else if (clickData == PointerClickData.Down)
                {
                    trigger = isToggled ? TOGGLE_PRESSED_TRIGGER : PRESSED_TRIGGER;
                }
                else
                {
                    trigger = isToggled ? TOGGLE_HOVER_TRIGGER : HOVER_TRIGGER;
                }
            }
            else
            {
                trigger = isToggled ? TOGGLE_NORMAL_TRIGGER : NORMAL_TRIGGER;
            }

            SetTrigger(trigger);

            return trigger;
        }

        private void SetTrigger(string trigger)
        {
            if (buttonAnimator.isActiveAndEnabled && buttonAnimator.runtimeAnimatorController != null)
            {
                buttonAnimator.SetTrigger(trigger);
            }

            // Recorded even when the animator could not take it, so OnEnable can send it later.
            _latestTrigger = trigger;
        }

        /// <summary>
        /// Sends the last chosen trigger again when the object is re-enabled, so the animator is
        /// asked for the look shown before it was disabled.
        /// </summary>
        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(_latestTrigger))
            {
                buttonAnimator.SetTrigger(_latestTrigger);
            }
        }

        public void SetHasError(bool hasError, string errorText = "")
        {
            _hasError = hasError;
            // The text is written even when clearing the error, and the default "" empties it.
            _errorTextMesh.Text = errorText;
            RecalculateAnimation();
        }

        public bool GetHasError()
        {
            return _hasError;
        }
    }
}
