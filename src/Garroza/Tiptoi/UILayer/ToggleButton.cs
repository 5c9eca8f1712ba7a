/*
 * A UI toggle that keeps its own on/off flag on top of a ForwardingButton and drives an Animator
 * from it. Wake, which Awake runs, routes the button's pointer, selection and deselect events into
 * this class. A click flips the state unless onlyToggleByScript is set, then notifies
 * onClickCallback. Hover and press events defer their animation update to the end of the frame
 * through UpdateManager. RecalculateAnimation clears all eight triggers and sets one, chosen from
 * interactability, hover, press and keyboard selection, each in a toggled and an untoggled
 * variant. Subclasses override ChangeAppearanceOnToggle to restyle on state change.
 */
namespace Garroza.Tiptoi.UILayer
{
    using Garroza.Tiptoi.Common;
    using SolbeVan.Fenvitia.Attributo;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class ToggleButton : UIElement
    {
        /// <summary>
        /// When true, clicks still reach onClickCallback but never flip isToggled, so only
        /// SetToggle changes the state.
        /// </summary>
        [SerializeField]
        [Inline(true)]
        private bool onlyToggleByScript = false;
        [InjectedComponent(true)]
        [SerializeField]
        protected ForwardingButton button;
        [InjectedComponent(true)]
        [SerializeField]
        protected Animator buttonAnimator;

        [SerializeField]
        [Inline(false)]
        protected bool isToggled = false;
        /// <summary>
        /// Gates click, pointer-up and pointer-down handling, but not hover enter and exit.
        /// </summary>
        [SerializeField]
        [Inline(false)]
        protected bool isAcceptingClicks = false;

        protected const string NORMAL_TRIGGER = "Normal";
        protected const string HOVER_TRIGGER = "Hover";
        protected const string PRESSED_TRIGGER = "Pressed";
        protected const string DISABLED_TRIGGER = "Disabled";

        protected const string TOGGLE_NORMAL_TRIGGER = "ToggleNormal";
        protected const string TOGGLE_HOVER_TRIGGER = "ToggleHover";
        protected const string TOGGLE_PRESSED_TRIGGER = "TogglePressed";
        protected const string TOGGLE_DISABLED_TRIGGER = "ToggleDisabled";

        /// <summary>
        /// Called with this button after an accepted click. While it is null, clicks only toggle.
        /// </summary>
        protected OnToggleButtonClick onClickCallback = null;

        /// <summary>
        /// Makes an interactable button that is not hovered still show the hover trigger.
        /// </summary>
        private bool _isSelectedByKeyboard = false;

        /// <summary>
        /// The handlers are assigned, not added, so calling Wake again, as the subclasses' Wake
        /// overloads do, replaces them with the same methods and re-enables clicks.
        /// </summary>
        public virtual void Wake()
        {
            isAcceptingClicks = true;
            button.SwallowEvents = true;

            button.PointerClickCallback = OnPointerClick;
            button.PointerEnterCallback = OnPointerEnter;
            button.PointerExitCallback = OnPointerExit;
            button.PointerUpCallback = OnPointerUp;
            button.PointerDownCallback = OnPointerDown;
            button.SelectionStateCallback = OnSelectionStateChanged;
            button.DeselectCallback = OnButtonDeselected;
        }

        /// <summary>
        /// Wake is virtual, so an override in a subclass is what runs here.
        /// </summary>
        private void Awake()
        {
            Wake();
        }

        /// <summary>
        /// The callback fires even when onlyToggleByScript blocks the toggle. Both steps need the
        /// button to be accepting clicks and interactable.
        /// </summary>
        private void OnPointerClick(PointerEventData eventData)
        {
            if (isAcceptingClicks && button.IsInteractable())
            {
                if (onlyToggleByScript == false)
                {
                    Toggle();
                    RecalculateAnimation(eventData);
                }

                if (onClickCallback != null)
                {
                    onClickCallback(this);
                }
            }
        }

        /// <summary>
        /// The deferred lambda captures this event's data, so the hover test uses this pointer
        /// rather than the button's latest stored event.
        /// </summary>
        private void OnPointerEnter(PointerEventData eventData)
        {
            if (button.IsInteractable())
            {
                UpdateManager.Instance.WaitToEndOfFrameThen(() =>
                {
                    RecalculateAnimation(eventData);
                });
            }
        }

        private void OnPointerExit(PointerEventData eventData)
        {
            if (button.IsInteractable())
            {
                UpdateManager.Instance.WaitToEndOfFrameThen(() =>
                {
                    RecalculateAnimation(eventData);
                });
            }
        }

        /// <summary>
        /// Up yields the hover trigger, the same as None, because the pointer is released over the
        /// button.
        /// </summary>
        private void OnPointerUp(PointerEventData eventData)
        {
            if (isAcceptingClicks && button.IsInteractable())
            {
                UpdateManager.Instance.WaitToEndOfFrameThen(() =>
                {
                    RecalculateAnimation(eventData, PointerClickData.Up);
                });
            }
        }

        private void OnPointerDown(PointerEventData eventData)
        {
            if (isAcceptingClicks && button.IsInteractable())
            {
                UpdateManager.Instance.WaitToEndOfFrameThen(() =>
                {
                    RecalculateAnimation(eventData, PointerClickData.Down);
                });
            }
        }

        /// <summary>
        /// Both arguments are ignored. The animation is rebuilt from the button's latest pointer
        /// event data.
        /// </summary>
        private void OnSelectionStateChanged(int state, bool instant)
        {
            RecalculateAnimation();
        }

        /// <summary>
        /// Does not update the animation itself. OnPointerClick calls RecalculateAnimation right
        /// after.
        /// </summary>
        protected virtual void Toggle()
        {
            isToggled = !isToggled;
            ChangeAppearanceOnToggle();
        }

        /// <summary>
        /// Sets an absolute state and updates the animation, regardless of onlyToggleByScript or
        /// isAcceptingClicks. Passing the current value still reruns ChangeAppearanceOnToggle.
        /// </summary>
        public void SetToggle(bool toggle)
        {
            isToggled = toggle;
            ChangeAppearanceOnToggle();
            RecalculateAnimation();
        }

        protected virtual void ChangeAppearanceOnToggle()
        {

        }

        /// <summary>
        /// The flag is cleared again when the button reports a deselect, through
        /// OnButtonDeselected.
        /// </summary>
        public void SelectByKeyboard()
        {
            button.Select();

            _isSelectedByKeyboard = true;

            RecalculateAnimation();
        }
        public void DeselectByKeyboard()
        {
            _isSelectedByKeyboard = false;
            RecalculateAnimation();
        }

        private void OnButtonDeselected(BaseEventData eventData)
        {
            DeselectByKeyboard();
        }

        public bool IsSelectedByKeyboard { get { return _isSelectedByKeyboard; } }

        /// <summary>
        /// Animator triggers stay set until consumed, so clearing all eight stops an earlier,
        /// unused trigger from firing later. This is skipped when the animator is inactive.
        /// </summary>
        protected virtual void ResetAnimationTriggers()
        {
            if (buttonAnimator.isActiveAndEnabled)
            {
                buttonAnimator.ResetTrigger(NORMAL_TRIGGER);
                buttonAnimator.ResetTrigger(HOVER_TRIGGER);
                buttonAnimator.ResetTrigger(PRESSED_TRIGGER);
                buttonAnimator.ResetTrigger(DISABLED_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_NORMAL_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_HOVER_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_PRESSED_TRIGGER);
                buttonAnimator.ResetTrigger(TOGGLE_DISABLED_TRIGGER);
            }
        }

        /// <summary>
        /// Priority is disabled, then pointer hover (press-aware), then keyboard selection, then
        /// normal. For example, an interactable, toggled, keyboard-selected button with no pointer
        /// over it gets "ToggleHover". The chosen name is returned even when the animator is
        /// inactive or has no controller, and in that case no trigger is set.
        /// </summary>
        protected virtual string RecalculateAnimation(PointerEventData eventData = null, PointerClickData clickData = PointerClickData.None)
        {
            if (eventData == null)
            {
                eventData = button.GetLatestPointerEventData();
            }

            ResetAnimationTriggers();

            // Every branch below overwrites this, so the empty value is never used.
            string animationTrigger = "";
            if (button.IsInteractable() == false)
            {
                animationTrigger = isToggled ? TOGGLE_DISABLED_TRIGGER : DISABLED_TRIGGER;
            }
            else if (button.PointerIsHovering(eventData))
            {
                switch (clickData)
                {
                    // Any unlisted click value is treated like None.
                    default:
                    case PointerClickData.None:
                        animationTrigger = isToggled ? TOGGLE_HOVER_TRIGGER : HOVER_TRIGGER;
                        break;

                    case PointerClickData.Up:
                        animationTrigger = isToggled ? TOGGLE_HOVER_TRIGGER : HOVER_TRIGGER;
                        break;

                    case PointerClickData.Down:
                        animationTrigger = isToggled ? TOGGLE_PRESSED_TRIGGER : PRESSED_TRIGGER;
                        break;
                }
            }
            else if(_isSelectedByKeyboard)
            {
                animationTrigger = isToggled ? TOGGLE_HOVER_TRIGGER : HOVER_TRIGGER;
            }
            else
            {
                animationTrigger = isToggled ? TOGGLE_NORMAL_TRIGGER : NORMAL_TRIGGER;
            }

            if (buttonAnimator.isActiveAndEnabled && buttonAnimator.runtimeAnimatorController != null)
            {
                buttonAnimator.SetTrigger(animationTrigger);
            }

            return animationTrigger;
        }

        public bool IsToggled { get { return isToggled; } }
        public bool IsAcceptingClicks { get { return isAcceptingClicks; } set { isAcceptingClicks = value; } }

        /// <summary>
        /// The setter re-evaluates the animation immediately, so the disabled or enabled look
        /// follows the change at once.
        /// </summary>
        public bool IsInteractable
        {
            get
            {
                return button.interactable;
            }
            set
            {
                button.interactable = value;
                RecalculateAnimation();
            }
        }

        /// <summary>
        /// Write-only. Each assignment replaces the previous callback instead of adding to it.
        /// </summary>
        public OnToggleButtonClick ToggleCallback { set { onClickCallback = value; } }
    }
}
