/*
 * Gender picker built from a button and an expandable item list. It tracks the chosen gender, an
 * error flag and a keyboard-selection flag, and drives the button's Animator. Wake must run first:
 * it wires the button's event callbacks to the handlers below, builds the list and resets the
 * choice to None. Pointer and selection events expand or retract the list. They then schedule
 * RecalculateAnimation one frame later, which picks exactly one trigger from the interactable,
 * selection, hover and error state. Picking an item with the mouse sets the label, closes the list
 * and fires the callback. Keyboard picking only toggles the value.
 */
namespace Garroza.Tiptoi.UILayer
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using SolbeVan.Fenvitia.Attributo;

    //--------------------------------------------------------------------------
    public class AccountGenderDropdown : UIElement
    {
        [InjectedComponent][SerializeField] private DropdownRectMonobehaviour _dropdownRectMono = null;
        [InjectedComponent][SerializeField] private TipToiTextMesh _activeGenderTextMesh = null;
        [InjectedComponent][SerializeField] private TipToiTextMesh _errorTextMesh = null;

        [InjectedComponent][SerializeField] private RectTransform _dropdownRectRegion = null;
        [InjectedComponent][SerializeField] private ForwardingButton _dropdownButton = null;
        [InjectedComponent][SerializeField] private Image _expandButtonIconImage = null;

        [Space]
        [InjectedAsset][SerializeField] private Sprite _expandIcon = null;
        [InjectedAsset][SerializeField] private Sprite _retractIcon = null;

        [Space]
        [Inline][SerializeField] private Color _placeholderLabelColor;
        [Inline][SerializeField] private Color _selectedLabelColor;

        //--------------------------------------------------------------------------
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

        private Animator _animator;

        private OnButtonClick _onGenderSelectedCallback;

        private DropdownAccountGenderRect _dropdownRect;

        private AccountGender _activeGender = AccountGender.None;

        /// <summary>
        /// Turns every trigger chosen in RecalculateAnimation into its error variant. It is set
        /// through SetHasError.
        /// </summary>
        private bool _hasError = false;

        /// <summary>
        /// SelectByKeyboard sets this flag, and deselect, pointer down and DeselectByKeyboard clear
        /// it. While it is set, OnSelect does not open the list.
        /// </summary>
        private bool _isSelectedByKeyboard;

        //--------------------------------------------------------------------------
        public void Wake(OnButtonClick onGenderSelectedCallback)
        {
            _onGenderSelectedCallback = onGenderSelectedCallback;
            _animator = _dropdownButton.GetComponent<Animator>();
            // The lambda is cached once, so the same delegate goes to WaitOneFrameThen on every
            // event. It calls RecalculateAnimation with no event data, so the latest pointer data
            // is fetched at run time.
            _recalculateAnimation = () =>
            {
                RecalculateAnimation();
            };
            _dropdownRect = new DropdownAccountGenderRect();
            _dropdownRect.Wake(_dropdownRectMono, OnGenderItemClicked);
            // When the list finishes retracting, the button's animation state is recomputed.
            _dropdownRectMono.RectractedCompleteCallback = OnRetractedComplete;

            _dropdownButton.SelectCallback = OnSelect;
            _dropdownButton.DeselectCallback = OnDeselect;
            _dropdownButton.PointerClickCallback = OnPointerClick;
            _dropdownButton.PointerEnterCallback = OnPointerEnter;
            _dropdownButton.PointerExitCallback = OnPointerExit;
            _dropdownButton.PointerUpCallback = OnPointerUp;
            _dropdownButton.PointerDownCallback = OnPointerDown;

            // This must run after _dropdownRect is created, because SetActiveGender leads to
            // UpdateDisplay, which writes into the list.
            SetToDefault();
        }

        //--------------------------------------------------------------------------
        public void Localize()
        {
            // Item labels are localized strings, so the list items are rebuilt and the shown label
            // is refreshed.
            RefreshDropDownRect();
        }

        //--------------------------------------------------------------------------
        private void RefreshDropDownRect()
        {
            List<DropdownAccountGenderRectItemData> itemListData;
            GenerateItemDatas(out itemListData);
            _dropdownRect.SetData(itemListData);
            _dropdownRect.DisplayData();
            UpdateDisplay();
        }

        //--------------------------------------------------------------------------
        private void GenerateItemDatas(out List<DropdownAccountGenderRectItemData> itemDatas)
        {
            itemDatas = new List<DropdownAccountGenderRectItemData>();
            // Builds one item for each AccountGender value except None, in declaration order. A
            // new enum value adds an item, and unless it is Male or Female it gets the placeholder
            // label.
            foreach (AccountGender kind in System.Enum.GetValues(typeof(AccountGender)))
            {
                if(kind == AccountGender.None) continue;
                itemDatas.Add(new DropdownAccountGenderRectItemData(kind, GetLocalizedLabelForSortingKind(kind)));
            }
        }

        //--------------------------------------------------------------------------
        private void OnGenderItemClicked(string genderString)
        {
            // Enum.Parse throws ArgumentException if the clicked item's string is not an
            // AccountGender name.
            AccountGender gender = (AccountGender)System.Enum.Parse(typeof(AccountGender), genderString);

            SetActiveGender(gender);
        }

        //--------------------------------------------------------------------------
        public void OnSelect(BaseEventData eventData)
        {
            ResetAnimationTriggers();
            // A keyboard selection leaves the list closed. SelectGenderByKeyboard opens it on the
            // next key press instead.
            if(!_isSelectedByKeyboard)
            {
                Expand();
            }
            RecalculateAnimationDelayed();
        }

        //--------------------------------------------------------------------------
        public void OnDeselect(BaseEventData eventData)
        {
            ResetAnimationTriggers();
            // Retraction is skipped while _dropdownRect reports the pointer over an item. This
            // leaves the list open when the button loses selection because an item is being
            // clicked.
            if(!_dropdownRect.IsPointerOverItem(1))
            {
                Retract();
            }
            RecalculateAnimationDelayed();

            _isSelectedByKeyboard = false;
        }

        //--------------------------------------------------------------------------
        public void OnPointerClick(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            // A click toggles the list. Expand and Retract may first change the selection, which
            // triggers OnSelect or OnDeselect to finish the step.
            if(_dropdownRect.IsExpanded)
            {
                Retract();
            } else
            {
                Expand();
            }
            RecalculateAnimationDelayed();
        }

        //--------------------------------------------------------------------------
        public void OnPointerEnter(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        //--------------------------------------------------------------------------
        public void OnPointerExit(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        //--------------------------------------------------------------------------
        public void OnPointerUp(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        //--------------------------------------------------------------------------
        public void OnPointerDown(PointerEventData eventData)
        {
            // Clearing the flag here means a selection that starts from a pointer press expands
            // the list in OnSelect.
            _isSelectedByKeyboard = false;
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        Action _recalculateAnimation;
        //--------------------------------------------------------------------------
        private void RecalculateAnimationDelayed()
        {
            // The recompute is deferred one frame, so IsSelected and the hover state can reflect
            // selection changes requested during this event. Nothing is scheduled while the object
            // is inactive in the hierarchy.
            if(gameObject.activeInHierarchy)
            {
                UpdateManager.Instance.WaitOneFrameThen(_recalculateAnimation);
            }
        }

        //--------------------------------------------------------------------------
        public PointerEventData GetLatestPointerEventData()
        {
            return TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
        }

        //--------------------------------------------------------------------------
        public bool PointerIsHovering(PointerEventData eventData)
        {
            // The button's own object must appear in the event's hovered list. Null event data or
            // a null hovered list counts as not hovering.
            return eventData != null && eventData.hovered != null && eventData.hovered.Contains(_dropdownButton.gameObject);
        }

        //--------------------------------------------------------------------------
        private void OnRetractedComplete()
        {
            RecalculateAnimationDelayed();
        }

        public void SelectByKeyboard()
        {
            // The flag is set before Select, so an OnSelect raised by this call sees it and does
            // not expand the list.
            _isSelectedByKeyboard = true;
            _dropdownButton.Select();
        }

        public void DeselectByKeyboard()
        {
            _isSelectedByKeyboard = false;
            // Unlike the pointer handlers, this recomputes at once rather than one frame later.
            RecalculateAnimation();
        }

        public void SelectGenderByKeyboard()
        {
            if(_dropdownRect.IsExpanded)
            {
                // Keyboard cycling: None or Female becomes Male, and Male becomes Female. The list
                // stays open and the callback is not fired, because userDidClick is false.
                if(this._activeGender == AccountGender.None || this._activeGender == AccountGender.Female)
                {
                    SetActiveGender(AccountGender.Male, false);
                } else
                {
                    SetActiveGender(AccountGender.Female, false);
                }
            } else
            {
                // The first key press only opens the list. Later presses cycle the value.
                Expand();
            }
        }

        public bool IsSelectedByKeyboard { get { return _isSelectedByKeyboard; } }

        //--------------------------------------------------------------------------
        protected void ResetAnimationTriggers()
        {
            // Triggers are touched only while the Animator is active and enabled. Otherwise this
            // does nothing.
            if(_animator.isActiveAndEnabled)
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

        //--------------------------------------------------------------------------
        protected virtual string RecalculateAnimation(PointerEventData eventData = null)
        {
            // Null event data is replaced by the input module's most recent pointer data, which is
            // the case for the delayed call.
            if(eventData == null)
            {
                eventData = GetLatestPointerEventData();
            }

            ResetAnimationTriggers();

            string triggerName = "";
            if(!_dropdownButton.interactable)
            {
                triggerName = DISABLED_TRIGGER;
            } else
            {
                if(IsSelectedByKeyboard)
                {
                    triggerName = _hasError ? ERROR_HOVER_TRIGGER : SELECTED_HOVER_TRIGGER;
                }

                // The order decides the state: not interactable first, then selected, then
                // hovered, then normal. Example: selected, not hovered and with an error gives
                // ErrorNormal. Not selected but hovered with no error gives Hover.
                if(IsSelected)
                {
                    if(PointerIsHovering(eventData))
                    {
                        triggerName = _hasError ? ERROR_HOVER_TRIGGER : SELECTED_HOVER_TRIGGER;
                    } else
                    {
                        triggerName = _hasError ? ERROR_NORMAL_TRIGGER : SELECTED_NORMAL_TRIGGER;
                    }
                }
                else if( PointerIsHovering(eventData))
                {
                    triggerName = _hasError ? ERROR_HOVER_TRIGGER : HOVER_TRIGGER;
                }
                else
                {
                    triggerName = _hasError ? ERROR_NORMAL_TRIGGER : NORMAL_TRIGGER;
                }
            }

            // The chosen name is still returned when the Animator is inactive, even though no
            // trigger is set.
            if(_animator.isActiveAndEnabled)
            {
                _animator.SetTrigger(triggerName);
            }

            return triggerName;
        }

        //--------------------------------------------------------------------------
        private void SetActiveGender(AccountGender gender, bool userDidClick = true)
        {
            _activeGender = gender;
            UpdateDisplay();
            // Only the click path closes the list and notifies the owner. Keyboard choices and
            // SetToDefault change the value silently.
            if(userDidClick)
            {
                Retract(true);
                _onGenderSelectedCallback();
            }
        }

        public void SetToDefault()
        {
            // Puts the placeholder label and colour back, without firing the callback.
            SetActiveGender(AccountGender.None, false);
        }

        //--------------------------------------------------------------------------
        private void UpdateDisplay()
        {
            // For None, the localized placeholder text is shown in the placeholder colour.
            _activeGenderTextMesh.Text = GetLocalizedLabelForSortingKind(_activeGender);
            _activeGenderTextMesh.Color = _activeGender == AccountGender.None? _placeholderLabelColor : _selectedLabelColor;
            // All items are cleared first, so at most the item for _activeGender stays
            // highlighted.
            _dropdownRect.DeselectAllItems();
            _dropdownRect.SetItemSelected(_activeGender, true);
        }
        
        //--------------------------------------------------------------------------
        private void Expand(bool animate = true)
        {
            // A first call only selects the button and returns. The resulting OnSelect calls
            // Expand again, unless the keyboard flag is set, and this time the list opens.
            if(!IsSelected)
            {
                _dropdownButton.Select();
                return;
            }
            _dropdownRect.Expand(true);
            _expandButtonIconImage.sprite = _retractIcon;
        }

        //--------------------------------------------------------------------------
        private void Retract(bool animate = true)
        {
            // A first call while selected clears the EventSystem selection and returns. The
            // resulting OnDeselect calls Retract again, which then closes the list. If the
            // EventSystem is already changing selection, SetSelectedGameObject cannot be used, so
            // the list closes directly.
            if(IsSelected && !TiptoiEventSystem.Instance.EventSystem.alreadySelecting)
            {
                TiptoiEventSystem.Instance.EventSystem.SetSelectedGameObject(null);
                return;
            }

            _dropdownRect.Retract(true);
            _expandButtonIconImage.sprite = _expandIcon;
        }

        //--------------------------------------------------------------------------
        private string GetLocalizedLabelForSortingKind(AccountGender kind)
        {
            // None and any other value fall to the default key, which is the placeholder label.
            switch(kind)
            {
                case AccountGender.Male:
                return LocalizationManager.Instance.Get("account_overlay_register_gender_male");
                case AccountGender.Female:
                return LocalizationManager.Instance.Get("account_overlay_register_gender_female");
                default:
                return LocalizationManager.Instance.Get("account_overlay_register_gender");
            }
        }

        //----------------------------------------------------------------------
        public void SetHasError(bool hasError, string errorText = "")
        {
            // Passing false with the default empty text clears both the error state and its
            // message. The animation updates immediately.
            _hasError = hasError;
            _errorTextMesh.Text = errorText;
            RecalculateAnimation();
        }
        //--------------------------------------------------------------------------
        public bool GetHasError()
        {
            return _hasError;
        }
        //--------------------------------------------------------------------------
        private bool IsSelected
        {
            get
            {
                // This reads the EventSystem's current selection, so it changes only after Select
                // or SetSelectedGameObject takes effect.
                return TiptoiEventSystem.Instance.EventSystem.currentSelectedGameObject == _dropdownButton.gameObject;
            }
        }

        //--------------------------------------------------------------------------
        public AccountGender SelectedGender { get { return _activeGender; } }
    }
}
