/*
 * Drives a search input with an autocomplete dropdown and two buttons, full search and reset, and
 * reports everything the user does to the handler passed to Wake. The input field's text changes,
 * select and deselect calls come back into this class. Text changes are forwarded to the handler,
 * which can supply suggestions through FeedSuggestions, and product clicks in the dropdown are
 * forwarded as product ids. While the field holds text, a per-frame callback on UpdateManager
 * polls for the Enter key so that it starts a full search. Wake must run before any other member,
 * because it creates the dropdown rect object that the other members use.
 */
using SolbeVan.Fenvitia;
using SolbeVan.Fenvitia.Attributo;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSearchbar : UIElement
    {
        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _suggestionsTextMesh;

        [InjectedComponent]
        [SerializeField]
        private DropdownSearchbarInputField _inputField;

        [InjectedComponent]
        [SerializeField]
        private DropdownRectMonobehaviour _dropdownRectMonobehaviour;

        /// <summary>
        /// When false, FeedSuggestions and OnInputFieldSelected never expand the dropdown, so the
        /// field works as a plain search box.
        /// </summary>
        [Space]
        [Inline]
        [SerializeField]
        private bool _dropdownIsAllowed = true;

        [InjectedComponent]
        [SerializeField]
        private Button _resetButton;

        [InjectedComponent]
        [SerializeField]
        private Button _fullSearchButton;

        private IDropdownSearchbarEventHandler _eventHandler;

        private DropdownSearchbarRect _dropdownSearchbarRect;

        /// <summary>
        /// Tracks whether UpdateCheckForReturn is currently registered with UpdateManager, so that
        /// text changes register or deregister it only on a transition.
        /// </summary>
        private bool _isCheckingForReturn;

        #region Initialization-Deinitialization

        public void Wake(IDropdownSearchbarEventHandler eventHandler)
        {
            _eventHandler = eventHandler;

            _inputField.onValueChanged.AddListener(OnInputTextChanged);
            _inputField.OnSelectedCallback = OnInputFieldSelected;
            _inputField.OnDeselectedCallback = OnInputFieldDeselected;

            _fullSearchButton.onClick.AddListener(OnFullSearchButtonClicked);
            _resetButton.onClick.AddListener(OnResetButtonClicked);

            // Runs before the dropdown rect exists, which is fine because it only touches the
            // buttons; on an empty field it hides reset and disables full search.
            UpdateSearchButtons();

            _dropdownSearchbarRect = new DropdownSearchbarRect();
            _dropdownSearchbarRect.Wake(_dropdownRectMonobehaviour, this, OnProductClicked);

        }

        public void Localize()
        {
            _suggestionsTextMesh.Text = LocalizationManager.Instance.Get("download_screen_search_suggestions");
        }

        #endregion // Initialization-Deinitialization

        #region Suggestions / Autocompletion / Dropdown

        public void FeedSuggestions(List<DropdownSearchbarItemData> itemDatas)
        {
            // The dropdown opens only when the field has text, at least one suggestion arrived and
            // dropdowns are allowed; failing any of these retracts it.
            if (!string.IsNullOrEmpty(_inputField.InputText)
                && itemDatas.Count > 0
                && _dropdownIsAllowed)
            {
                _dropdownSearchbarRect.SetData(itemDatas);
                _dropdownSearchbarRect.DisplayData();
                _dropdownSearchbarRect.Expand();
            }
            else
            {
                _dropdownSearchbarRect.Retract();
            }
        }

        /// <summary>
        /// Resets the field, buttons and dropdown; animate is false by default, so the dropdown
        /// hides immediately.
        /// </summary>
        public void ClearSearchbar(bool animate = false)
        {
            // Listeners are removed around the assignment so that emptying the field does not
            // report a text change to the handler or touch Enter polling; any other listener added
            // to onValueChanged at runtime is dropped as well.
            _inputField.onValueChanged.RemoveAllListeners();
            _inputField.InputText = "";
            _inputField.onValueChanged.AddListener(OnInputTextChanged);

            UpdateSearchButtons();
            _dropdownRectMonobehaviour.Hide(animate);
            _dropdownSearchbarRect.Clear();
        }

        #endregion // Suggestions / Autocompletion / Dropdown

        #region Eventhandlers

        public void Select()
        {
            _inputField.Select();
        }

        /// <summary>
        /// Example: typing "a" registers Enter polling, typing "ab" finds it already registered and
        /// does nothing, and deleting back to "" deregisters it.
        /// </summary>
        private void OnInputTextChanged(string inputFieldText)
        {
            _eventHandler.OnSearchbarTextChanged(inputFieldText);
            UpdateSearchButtons();

            if (string.IsNullOrEmpty(inputFieldText))
            {
                if (_isCheckingForReturn)
                {
                    RegisterReturnPressedUpdate(false);
                }
            }
            else if (!_isCheckingForReturn)
            {
                RegisterReturnPressedUpdate(true);
            }
        }

        /// <summary>
        /// On refocus the dropdown reopens with the suggestions it already holds, without waiting
        /// for new ones, and only if there are some.
        /// </summary>
        private void OnInputFieldSelected()
        {
            if (!string.IsNullOrEmpty(_inputField.InputText))
            {
                if (_dropdownSearchbarRect.ItemCount > 0 && _dropdownIsAllowed)
                {
                    _dropdownSearchbarRect.Expand();
                }
                RegisterReturnPressedUpdate(true);
            }
            else
            {
                _dropdownSearchbarRect.Retract();
                RegisterReturnPressedUpdate(false);
            }
        }

        /// <summary>
        /// Polling stops on every deselect, but the dropdown stays open when the pointer's current
        /// raycast hit a dropdown member, so that a click on a suggestion can still land.
        /// </summary>
        private void OnInputFieldDeselected()
        {
            RegisterReturnPressedUpdate(false);
            PointerEventData eventData = TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();

            GameObject selectedObject = null;
            if (eventData != null)
            {
                selectedObject = eventData.pointerCurrentRaycast.gameObject;
            }

            DropdownSearchbarMember member = null;
            if (selectedObject != null)
            {
                member = selectedObject.GetComponent<DropdownSearchbarMember>();
            }

            if (member == null)
            {
                _dropdownSearchbarRect.Retract();
            }

        }

        /// <summary>
        /// Puts keyboard focus back into the input field after a pointer release over a dropdown
        /// member, unless the field is already the selected object.
        /// </summary>
        public void OnOverMemberPointerUpEvent(PointerEventData eventData)
        {
            if (TiptoiEventSystem.Instance.EventSystem.currentSelectedGameObject != _inputField.gameObject)
            {
                Select();
            }
        }

        private void OnProductClicked(string productId)
        {
            _eventHandler.OnProductSelected(productId);
        }

        private void OnResetButtonClicked()
        {
            _eventHandler.OnClearSearchbar();
        }

        private void OnFullSearchButtonClicked()
        {
            // Needed because the Enter key path calls this method directly and bypasses the
            // button; with an empty field the button is not interactable, so Enter does nothing.
            if (_fullSearchButton.IsInteractable())
            {
                _eventHandler.OnFullSearch(_inputField.InputText);
            }
        }

        /// <summary>
        /// Registers or removes the same method reference with UpdateManager and records the result
        /// in _isCheckingForReturn.
        /// </summary>
        private void RegisterReturnPressedUpdate(bool register)
        {
            if (register)
            {
                UpdateManager.Instance.RegisterUpdateCallback(UpdateCheckForReturn);
            }
            else
            {
                UpdateManager.Instance.DeregisterUpdateCallback(UpdateCheckForReturn);
            }
            _isCheckingForReturn = register;
        }

        private void UpdateCheckForReturn()
        {
            // Fires on key release, for the main Return key and the keypad Enter key alike.
            if (UnityEngine.Input.GetKeyUp(KeyCode.Return) || UnityEngine.Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                OnFullSearchButtonClicked();
            }
        }

        #endregion // Input Events

        #region Callbacks

        /// <summary>
        /// Clears without animation.
        /// </summary>
        public void OnHide()
        {
            ClearSearchbar();
        }

        #endregion // Callbacks

        #region Helpers

        /// <summary>
        /// Expand and Retract act on the dropdown MonoBehaviour directly and leave the suggestion
        /// items as they are.
        /// </summary>
        public void Expand(bool animate = true)
        {
            _dropdownRectMonobehaviour.Expand(animate);
        }

        public void Retract(bool animate = true)
        {
            _dropdownRectMonobehaviour.Retract(animate);
        }

        #endregion // Helpers

        #region Getters-Setters

        public string InputFieldPlaceholder
        {
            set
            {
                _inputField.PlaceholderText = value;
            }
        }

        public string InputFieldText
        {
            get { return _inputField.InputText; }
            set { _inputField.InputText = value; }
        }

        /// <summary>
        /// Reads and writes only the reset button's own active flag; UpdateSearchButtons overwrites
        /// it on the next text change.
        /// </summary>
        public bool ResetButtonIsActive
        {
            get => _resetButton.gameObject.activeSelf;
            set => _resetButton.gameObject.SetActive(value);
        }

        private void UpdateSearchButtons()
        {
            bool inputFieldIsEmpty = string.IsNullOrEmpty(_inputField.InputText);

            _resetButton.gameObject.SetActive(!inputFieldIsEmpty);
            _fullSearchButton.interactable = !inputFieldIsEmpty;
            // The raycast target is switched along with interactable, so the disabled full-search
            // button stops catching pointer events.
            _fullSearchButton.image.raycastTarget = !inputFieldIsEmpty;
        }

        #endregion // Getters-Setters

    }

}
