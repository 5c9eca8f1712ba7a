/*
 * Drives an Animator-based visual state for a TextMesh Pro input field that also has an error
 * mode. Selection, deselection, click and pointer enter, exit, up and down each clear all ten
 * triggers and then pick one in RecalculateAnimation from interactability, focus, hover and the
 * error flag. Pointer enter, exit, up and down defer that choice by one frame through
 * UpdateManager. Wake must run first, because it is the only place the Animator is fetched.
 * SetHasError writes the error text and re-picks the state, and the selection callbacks run after
 * the state is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class AccountInputField : TiptoiInputField
    {
        protected const string NORMAL_TRIGGER = "Normal";
        protected const string HOVER_TRIGGER = "Hover";
        protected const string PRESSED_TRIGGER = "Pressed";
        protected const string DISABLED_TRIGGER = "Disabled";

        protected const string SELECTED_NORMAL_TRIGGER = "SelectedNormal";
        protected const string SELECTED_HOVER_TRIGGER = "SelectedHover";
        protected const string SELECTED_PRESSED_TRIGGER = "SelectedPressed";

        protected const string ERROR_NORMAL_TRIGGER = "ErrorNormal";
        protected const string ERROR_HOVER_TRIGGER = "ErrorHover";
        protected const string ERROR_PRESSED_TRIGGER = "ErrorPressed";

        /// <summary>
        /// Text component that SetHasError writes the message into on every call.
        /// </summary>
        public TipToiTextMesh errorTextMesh;

        /// <summary>
        /// Error flag read by RecalculateAnimation; while it is set, every interactive branch picks
        /// an Error trigger instead of its normal, hover or selected one.
        /// </summary>
        private bool _hasError;
        private Animator _animator;
        private System.Action _onSelectedCallback;
        private System.Action _onDeselectedCallback;

        public void Wake()
        {
            // Only assignment of _animator; every trigger call below dereferences it, so Wake has
            // to run before any selection or pointer event reaches this field.
            _animator = transform.GetComponent<Animator>();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            // Caret styling is reapplied on each selection, before the state is recalculated.
            StyleCaret();

            // No pointer data is passed, so RecalculateAnimation takes its eventData == null
            // branch: SelectedHover, or ErrorHover while an error is set.
            RecalculateAnimation(selected: true);

            if (_onSelectedCallback != null)
            {
                _onSelectedCallback();
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            // With selected false and no pointer data this resolves to Normal, or ErrorNormal
            // while an error is set.
            RecalculateAnimation(selected: false);

            if (_onDeselectedCallback != null)
            {
                _onDeselectedCallback();
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            // Click is evaluated at once with its pointer data, so focus and hover decide between
            // the selected, hover and normal triggers.
            RecalculateAnimation(eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Triggers are cleared now, but the new one is chosen one frame later from the focus
            // state and the captured eventData's hover list as they are at that time.
            ResetAnimationTriggers();
            UpdateManager.Instance.WaitOneFrameThen(()=> RecalculateAnimation(eventData));
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ResetAnimationTriggers();
            UpdateManager.Instance.WaitOneFrameThen(() => RecalculateAnimation(eventData));
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            ResetAnimationTriggers();
            UpdateManager.Instance.WaitOneFrameThen(()=> RecalculateAnimation(eventData));
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ResetAnimationTriggers();
            UpdateManager.Instance.WaitOneFrameThen(()=> RecalculateAnimation(eventData));
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            // disallow the new line pressed event
        }

        public PointerEventData GetLatestPointerEventData() 
        {
            return TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
        }

        public bool PointerIsHovering(PointerEventData eventData)
        {
            return eventData != null && eventData.hovered != null && eventData.hovered.Contains(gameObject);
        }

        protected void ResetAnimationTriggers()
        {
            // Animator triggers stay set until a transition consumes them, so all ten are cleared
            // before a new one is set; this keeps an older pending trigger from firing after the
            // new state. Skipped while the Animator is inactive or disabled.
            if (_animator.isActiveAndEnabled)
            {
                _animator.ResetTrigger(NORMAL_TRIGGER);
                _animator.ResetTrigger(HOVER_TRIGGER);
                _animator.ResetTrigger(PRESSED_TRIGGER);
                _animator.ResetTrigger(DISABLED_TRIGGER);

                _animator.ResetTrigger(SELECTED_NORMAL_TRIGGER);
                _animator.ResetTrigger(SELECTED_HOVER_TRIGGER);
                _animator.ResetTrigger(SELECTED_PRESSED_TRIGGER);

                _animator.ResetTrigger(ERROR_NORMAL_TRIGGER);
                _animator.ResetTrigger(ERROR_HOVER_TRIGGER);
                _animator.ResetTrigger(ERROR_PRESSED_TRIGGER);
            }
        }

        /// <summary>
        /// Picks one trigger in this order: Disabled when not interactable, then the no-pointer
        /// case driven by selected, then focus plus hover. Example: focused with the pointer over
        /// the field and no error gives SelectedHover; the same with an error gives ErrorHover. The
        /// name is returned even when the Animator is inactive and nothing is set.
        /// </summary>
        protected virtual string RecalculateAnimation(PointerEventData eventData = null, bool selected = false)
        {
            ResetAnimationTriggers();

            string newTrigger = "";

            if (!IsInteractable())
            {
                newTrigger = DISABLED_TRIGGER;
            }
            else if (eventData == null)
            {
                if (selected)
                {
                    newTrigger = _hasError ? ERROR_HOVER_TRIGGER : SELECTED_HOVER_TRIGGER;
                }
                else
                {
                    newTrigger =  _hasError ? ERROR_NORMAL_TRIGGER : NORMAL_TRIGGER;
                }
            }
            else if (isFocused)
            {
                if (PointerIsHovering(eventData))
                {
                    newTrigger = _hasError ? ERROR_HOVER_TRIGGER : SELECTED_HOVER_TRIGGER;
                }
                else
                {
                    newTrigger = _hasError ? ERROR_NORMAL_TRIGGER : SELECTED_NORMAL_TRIGGER;
                }
            }
            else
            {
                if (PointerIsHovering(eventData))
                {
                    newTrigger = _hasError ? ERROR_HOVER_TRIGGER : HOVER_TRIGGER;
                }
                else
                {
                    newTrigger = _hasError ? ERROR_NORMAL_TRIGGER : NORMAL_TRIGGER;
                }
            }

            if (_animator.isActiveAndEnabled)
            {
                _animator.SetTrigger(newTrigger);
            }

            return newTrigger;
        }

        public void SetHasError(bool hasError, string errorText = "")
        {
            _hasError = hasError;
            errorTextMesh.Text = errorText;

            // Called with no pointer data and selected false, so it resolves to Normal,
            // ErrorNormal or Disabled even if the field is focused at the time.
            RecalculateAnimation();
        }

        public bool GetHasError()
        {
            return _hasError;
        }

        public string InputText
        {
            get
            {
                return base.text;
            }

            set
            { 
                // The font asset is refreshed from LocalizationManager for LanguageKind.none
                // before the text is assigned, so new text shows in that font.
                UpdateFont();
                base.text = value;
            }
        }

        public string PlaceholderText
        {
            get
            {
                // Reads the placeholder's TextMeshProUGUI on each access; the placeholder must
                // carry that component.
                return placeholder.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text;
            }

            set
            {
                UpdateFont();
                placeholder.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = value;
            }
        }

        private void UpdateFont()
        {
            fontAsset = LocalizationManager.Instance.GetLocalizedFontAsset(LanguageKind.none);
        }

        /// <summary>
        /// Write-only; each assignment replaces the previous callback, and null means nothing runs
        /// on selection.
        /// </summary>
        public System.Action SelectedCallback
        {
            set
            {
                _onSelectedCallback = value;
            }
        }

        public System.Action DeselectedCallback
        {
            set
            {
                _onDeselectedCallback = value;
            }
        }
    }
}
