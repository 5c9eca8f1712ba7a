/*
 * Base class for a dropdown whose items are states identified by strings. One ForwardingButton
 * expands and retracts a DropdownSelectableRect and forwards its selection and pointer events
 * here. Expanding and retracting are tied to the EventSystem selection: Expand first selects the
 * button, Retract first deselects it, and the list opens or closes on the resulting select or
 * deselect. Choosing an item stores its id, updates the label, retracts and calls the callback
 * from Wake. Every input event resets the button's Animator triggers and one frame later sets one
 * trigger from its current state. Subclasses supply the items, the default state and localization.
 */
using SolbeVan.Fenvitia;
using SolbeVan.Fenvitia.Attributo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public abstract class StateDropdown : UIElement
    {
        [InjectedComponent]
        [SerializeField]
        protected DropdownRectMonobehaviour dropdownRectMono;

        [InjectedComponent]
        [SerializeField]
        protected TipToiTextMesh dropdownTypeTextMesh;

        [InjectedComponent]
        [SerializeField]
        protected TipToiTextMesh currentStateTextMesh;

        [InjectedComponent]
        [SerializeField]
        protected RectTransform dropdownRectRegion;

        [InjectedComponent]
        [SerializeField]
        protected ForwardingButton expandButton;

        [InjectedComponent]
        [SerializeField]
        protected Image expandButtonIconImage;

        [Space]
        [InjectedAsset]
        [SerializeField]
        protected Sprite expandIcon;

        [InjectedAsset]
        [SerializeField]
        protected Sprite retractIcon;

        /// <summary>
        /// Trigger names on the expand button's Animator; RecalculateAnimation sets only the
        /// normal, hover, disabled and selected normal and hover ones, but all ten are reset.
        /// </summary>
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
        /// Id of the active state; it may match no item, in which case the label is empty.
        /// </summary>
        protected string selectedStateId;

        protected Animator animator;

        private DropdownSelectableRect _dropdownRect;
        protected OnStringButtonClick onItemSelectedCallback;
        /// <summary>
        /// Cached delegate that calls RecalculateAnimation with no event data, so the pointer data
        /// is fetched when it runs a frame later.
        /// </summary>
        protected Action recalculateAnimation;

        public abstract void Localize();

        protected abstract void GenerateItemDatas(out List<DropdownSelectableRectItemData> itemDatas);

        #region Initialization-Deinitialization

        /// <summary>
        /// Called at the end of Wake, once the dropdown rect exists, because applying a state
        /// updates the displayed items.
        /// </summary>
        public abstract void SetStateToDefault();

        public virtual void Wake(OnStringButtonClick cOnItemSelectedCallback)
        {
            onItemSelectedCallback = cOnItemSelectedCallback;
            animator = expandButton.gameObject.GetComponent<Animator>();
            recalculateAnimation = delegate { RecalculateAnimation(); };

            _dropdownRect = new DropdownSelectableRect();
            _dropdownRect.Wake(dropdownRectMono, OnItemClickInput);

            // The animation is recalculated again once retraction finishes.
            dropdownRectMono.RectractedCompleteCallback = OnRetractedComplete;

            expandButton.SelectCallback = OnSelect;
            expandButton.DeselectCallback = OnDeselect;
            expandButton.PointerClickCallback = OnPointerClick;
            expandButton.PointerEnterCallback = OnPointerEnter;
            expandButton.PointerExitCallback = OnPointerExit;
            expandButton.PointerUpCallback = OnPointerUp;
            expandButton.PointerDownCallback = OnPointerDown;

            SetStateToDefault();
        }

        public virtual void Expand(bool animate = true)
        {
            // If the button is not yet selected, it is only selected here; the list opens on the
            // OnSelect path wired in Wake, which calls Expand again once the button is selected.
            if (!IsSelectedInEventSystem)
            {
                expandButton.Select();
                return;
            }

            _dropdownRect.Expand(true);
            expandButtonIconImage.sprite = retractIcon;
        }

        public virtual void Retract(bool animate = true)
        {
            // The alreadySelecting check keeps this from changing the selection while the
            // EventSystem is already doing so; then the list is retracted directly.
            if (IsSelectedInEventSystem && !TiptoiEventSystem.Instance.EventSystem.alreadySelecting)
            {
                // Deselecting leads to OnDeselect, which retracts the list unless the pointer is
                // over an item.
                TiptoiEventSystem.Instance.EventSystem.SetSelectedGameObject(null);  // Deselect
                return;
            }

            _dropdownRect.Retract(true);
            expandButtonIconImage.sprite = expandIcon;
        }

        /// <summary>
        /// Rebuilds the items from the subclass and re-marks the active state, so it is needed
        /// after the item set or their labels change.
        /// </summary>
        public void UpdateItemDatas()
        {
            List<DropdownSelectableRectItemData> itemDatas;
            GenerateItemDatas(out itemDatas);
            _dropdownRect.SetData(itemDatas);
            _dropdownRect.DisplayData();
            UpdateDisplay();
        }

        public virtual void UpdateDisplay()
        {
            // Marks only the item with the active id; if none matches, the label is cleared.
            _dropdownRect.DeselectAllItems();
            _dropdownRect.SetItemSelected(selectedStateId);

            if (_dropdownRect.SelectedItem == null)
            {
                currentStateTextMesh.Text = string.Empty;
                return;
            }

            currentStateTextMesh.Text = _dropdownRect.SelectedItem.Data.LabelText;

        }

        public virtual void UpdateLayout()
        {
            // Override when ExpandButton is involved on layout progress
        }

        #endregion // Initialization-Deinitialization

        #region InputListener

        protected virtual void OnItemClickInput(string itemStateId)
        {
            SetActiveState(itemStateId);
        }

        public void OnSelect(BaseEventData eventData)
        {
            ResetAnimationTriggers();
            Expand();
            RecalculateAnimationDelayed();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            ResetAnimationTriggers();
            // A deselect caused by clicking an item leaves the list open so that the item click
            // can still be handled.
            if (!_dropdownRect.IsPointerOverItem()) { Retract(); }
            RecalculateAnimationDelayed();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            // Clicking the button toggles the list based on whether it is currently expanded.
            if (_dropdownRect.IsExpanded) { Retract(); }
            else { Expand(); }
            RecalculateAnimationDelayed();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            ResetAnimationTriggers();
            RecalculateAnimationDelayed();
        }

        private void RecalculateAnimationDelayed()
        {
            // Waits one frame so that selection and hover state reflect the event just handled;
            // during a deselect the EventSystem still reports the old selected object. Nothing is
            // scheduled while the object is inactive in the hierarchy.
            if (gameObject.activeInHierarchy) { UpdateManager.Instance.WaitOneFrameThen(recalculateAnimation); }
        }

        #endregion // InputListener

        #region Helpers

        public PointerEventData GetLatestPointerEventData()
        {
            return TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
        }

        public bool PointerIsHovering(PointerEventData eventData)
        {
            // True only when the pointer's hover list contains the expand button itself.
            return eventData != null && eventData.hovered != null
                && eventData.hovered.Contains(expandButton.gameObject);
        }

        #endregion // Helpers

        #region Callbacks

        private void OnRetractedComplete()
        {
            RecalculateAnimationDelayed();
        }

        #endregion // Callbacks

        #region Getters-Setters

        /// <summary>
        /// Default states pass setByUserInput false, which only updates the display; user picks
        /// also retract the list and call the callback.
        /// </summary>
        public virtual void SetActiveState(string state, bool setByUserInput = true)
        {
            selectedStateId = state;
            UpdateDisplay();

            if (setByUserInput)
            {
                Retract();
                onItemSelectedCallback(selectedStateId);
            }
        }

        protected void ResetAnimationTriggers()
        {
            // Triggers are reset only while the Animator is active and enabled.
            if (animator.isActiveAndEnabled)
            {
                animator.ResetTrigger(NORMAL_TRIGGER);
                animator.ResetTrigger(HOVER_TRIGGER);
                animator.ResetTrigger(PRESSED_TRIGGER);
                animator.ResetTrigger(DISABLED_TRIGGER);
                animator.ResetTrigger(SELECTED_NORMAL_TRIGGER);
                animator.ResetTrigger(SELECTED_HOVER_TRIGGER);
                animator.ResetTrigger(SELECTED_PRESSED_TRIGGER);
                animator.ResetTrigger(ERROR_NORMAL_TRIGGER);
                animator.ResetTrigger(ERROR_HOVER_TRIGGER);
                animator.ResetTrigger(ERROR_PRESSED_TRIGGER);
            }
        }

        /**
        * Sets Animator trigger based on button state and pointer data
        *
        * @param eventData The PointerEventData used.
        */
        protected virtual string RecalculateAnimation(PointerEventData eventData = null)
        {
            // Without event data the latest pointer data from the input module is used, which is
            // how the delayed call gets it.
            if (eventData == null) { eventData = GetLatestPointerEventData(); }

            ResetAnimationTriggers();
            string trigger = "";

            // Priority: a non-interactable button is always disabled, then a selected button shows
            // selected hover or selected normal, then hover, else normal; for example a selected,
            // hovered button gets SelectedHover.
            if (!expandButton.interactable)
            {
                trigger = DISABLED_TRIGGER;
            }
            else if (IsSelectedInEventSystem)
            {

                if (PointerIsHovering(eventData)) { trigger = SELECTED_HOVER_TRIGGER; }
                else { trigger = SELECTED_NORMAL_TRIGGER; }
            }
            else if (PointerIsHovering(eventData))
            {
                trigger = HOVER_TRIGGER;
            }
            else
            {
                trigger = NORMAL_TRIGGER;
            }

            if (animator.isActiveAndEnabled) { animator.SetTrigger(trigger); }
            return trigger;
        }

        public string SelectedStateId { get => selectedStateId; }

        /// <summary>
        /// Selection means the EventSystem's current selected object is the expand button, not this
        /// dropdown's own object.
        /// </summary>
        public bool IsSelectedInEventSystem
        {
            get => TiptoiEventSystem.Instance.EventSystem.currentSelectedGameObject == expandButton.gameObject;
        }

        #endregion // Getters-Setters

    }
}
