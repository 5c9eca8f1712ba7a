/*
 * Builds the vertical navigation bar from a serialized list of button kinds and keeps its layout,
 * labels and selection in step with the app. Wake creates one button per kind and registers the
 * bar with the pen display. Localize sets the labels and then lays the buttons out, so it must run
 * after Wake. Layout stacks the buttons top to bottom in fixed-height slots. The audiobook button
 * is shown or hidden from pen and language state, which shifts the Pen and Help buttons by one
 * slot. After each layout or screen change, the background rollout is moved to the selected
 * button's y position.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class NavigationBar : MonoBehaviour
    {
        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _navigationButtonPrefab;

        /// <summary>
        /// Decides which buttons are created; their vertical order comes from GetButtonIndex, not
        /// from this list. Localize expects Download, Catalog, AudioBook, Pen and Help to be
        /// present, and a duplicate kind makes Dictionary.Add throw.
        /// </summary>
        [Inline(true)]
        [SerializeField]
        private List<NavigationBarButtonKind> _buttonKinds;

        [Space]
        [InjectedAsset(true)]
        [SerializeField]
        private RuntimeAnimatorController _downloadIconController;

        [InjectedAsset(true)]
        [SerializeField]
        private RuntimeAnimatorController _catalogIconController;

        [InjectedAsset(true)]
        [SerializeField]
        private RuntimeAnimatorController _audioIconController;

        [InjectedAsset(true)]
        [SerializeField]
        private RuntimeAnimatorController _penIconController;

        [InjectedAsset(true)]
        [SerializeField]
        private RuntimeAnimatorController _helpIconController;

        [Inline(false)]
        [SerializeField]
        private NavigationBarButton _selectedButton;

        private Dictionary<NavigationBarButtonKind, NavigationBarButton> _navigationButtonsByKind;
        private OnNavigationButtonClick _onNavigationButtonClickCallback;
        private INavigationBarBackground _background;
        private float _buttonHeight;
        private bool _penStartupIsComplete;

        public void Wake(IPenDisplayRegistrable penDisplayRegistrable, OnNavigationButtonClick onNavigationButtonClickCallback, INavigationBarBackground background)
        {
            _background = background;
            _onNavigationButtonClickCallback = onNavigationButtonClickCallback;
            _navigationButtonsByKind = new Dictionary<NavigationBarButtonKind, NavigationBarButton>();
            // The prefab's rect height is the vertical step between slots; for example, a 90 high
            // prefab puts slot 2 at y = -180.
            _buttonHeight = _navigationButtonPrefab.GetComponent<RectTransform>().rect.height;
            penDisplayRegistrable.RegisterNavigationBar(this);
            CreateButtons();
        }

        private void CreateButtons()
        {
            foreach (var kind in _buttonKinds)
            {
                InstantiateButton(kind, out var newButton);
                newButton.Wake(kind, GetIconAnimatorByButtonKind(kind), OnNavigationButtonClicked);
            }
        }

        private void DisplayButtons()
        {
            // Runs first because GetButtonIndex reads the audiobook button's activeSelf to place
            // Pen and Help.
            TrySetAudioBookButtonActive();

            foreach (var button in _navigationButtonsByKind.Values)
            {
                // Example: with the audiobook button hidden, Download, Catalog, Pen and Help land
                // in slots 0, 1, 2 and 3; with it shown, Pen and Help move to 3 and 4. The hidden
                // audiobook button is still positioned at slot 2.
                LayoutButton(button, GetButtonIndex(button.Kind));
            }

            // Slots may have moved, so the rollout is realigned to the selected button; before any
            // screen has been selected there is nothing to align.
            if (_selectedButton != null)
            {
                LayoutSelectedButtonRollout(_selectedButton);
            }
        }

        public void Localize()
        {
            // Each lookup throws KeyNotFoundException if that kind was not in _buttonKinds.
            _navigationButtonsByKind[NavigationBarButtonKind.Download].Text = LocalizationManager.Instance.Get("navigationbar_download");
            _navigationButtonsByKind[NavigationBarButtonKind.Catalog].Text = LocalizationManager.Instance.Get("navigationbar_catalog");
            _navigationButtonsByKind[NavigationBarButtonKind.AudioBook].Text = LocalizationManager.Instance.Get("navigationbar_audiobooks");
            _navigationButtonsByKind[NavigationBarButtonKind.Pen].Text = LocalizationManager.Instance.Get("navigationbar_settings");
            _navigationButtonsByKind[NavigationBarButtonKind.Help].Text = LocalizationManager.Instance.Get("navigationbar_help");
            // Localize also provides the first layout pass, since Wake only creates the buttons
            // and never positions them.
            DisplayButtons();
        }

        private void InstantiateButton(NavigationBarButtonKind buttonKind, out NavigationBarButton newButton)
        {
            // The parent is null and the name is the kind plus "Button", e.g. "PenButton";
            // LayoutButton attaches it to this transform later.
            newButton = GameObjectUtils.InstantiateFromPrefabAndGetComponent<NavigationBarButton>(_navigationButtonPrefab, null, true, $"{buttonKind}Button");
            _navigationButtonsByKind.Add(buttonKind, newButton);
        }

        private void LayoutButton(NavigationBarButton button, int positionIndex)
        {
            // Passing false keeps the local anchored values instead of the world position, so the
            // y set next is relative to this bar.
            button.transform.SetParent(transform, false);
            // Only y changes: slot n sits n button heights below the top, and the prefab's x is
            // kept.
            button.AnchoredPosition = new Vector2(button.AnchoredPosition.x, -positionIndex * _buttonHeight);
        }

        private void TrySetAudioBookButtonActive()
        {
            // The audiobook entry needs a present pen that supports audiobooks and a language with
            // user functionality; all three are re-read on every layout.
            var activeCondition = TiptoiServices.CurrentPen.IsPresent
                && TiptoiServices.PenController.PenSupportsAudioBooks
                && UserController.LanguageSupportsUserFunctionality;
            _navigationButtonsByKind[NavigationBarButtonKind.AudioBook].gameObject.SetActive(activeCondition);
        }

        public void SetButtonSelected(NavigationBarButton button, bool selected)
        {
            // The previous selection is untoggled before the new button is toggled, so selection
            // through this method leaves one button toggled.
            if (_selectedButton != null)
            {
                _selectedButton.SetToggle(false);
            }

            if (!button.IsToggled)
            {
                button.SetToggle(true);
            }

            _selectedButton = button;
        }

        private void OnNavigationButtonClicked(ToggleButton button)
        {
            // Clicks are only reported upward here; the selection changes through
            // OnSetActiveScreen. The cast holds because only buttons created in CreateButtons are
            // woken with this callback.
            var buttonKind = (button as NavigationBarButton).Kind;
            _onNavigationButtonClickCallback.Invoke(buttonKind);
        }

        public void OnSetActiveScreen(ContentScreenKind screenKind)
        {
            // The mapped kind must have a button in the dictionary; for instance,
            // ContentScreenKind.None maps to NavigationBarButtonKind.None, and that lookup throws
            // unless None was created.
            var buttonKind = ContentScreenToNavigation(screenKind);
            var button = _navigationButtonsByKind[buttonKind];
            SetButtonSelected(button, true);
            LayoutSelectedButtonRollout(button);
        }

        private void LayoutSelectedButtonRollout(NavigationBarButton selectedButton)
        {
            // The background receives the button's anchored y, which is zero or negative, and
            // sizes its rollout pieces around that slot.
            _background.AdjustRolloutToActiveButton(selectedButton.AnchoredPosition.y);
        }

        public void UpdatePen()
        {
            // Pen changes can show or hide the audiobook button, so the whole layout is redone
            // before the pen button's access is updated.
            DisplayButtons();
            UpdatePenScreenAccess();
        }

        public void UpdatePenScreenAccess()
        {
            // Blocks clicks on the pen button instead of hiding it, so its slot stays in place.
            _navigationButtonsByKind[NavigationBarButtonKind.Pen].Button.interactable = TiptoiServices.PenController.PenScreenIsAccessible;
        }

        private RuntimeAnimatorController GetIconAnimatorByButtonKind(NavigationBarButtonKind kind)
        {
            switch (kind)
            {
                case NavigationBarButtonKind.Download:
                    return _downloadIconController;
                case NavigationBarButtonKind.Catalog:
                    return _catalogIconController;
                case NavigationBarButtonKind.AudioBook:
                    return _audioIconController;
                case NavigationBarButtonKind.Pen:
                    return _penIconController;
                case NavigationBarButtonKind.Help:
                    return _helpIconController;
                // Unknown kinds reuse the pen icon, so the icon animator still gets a controller.
                default:
                    return _penIconController;
            }
        }

        private int GetButtonIndex(NavigationBarButtonKind kind)
        {
            switch (kind)
            {
                case NavigationBarButtonKind.Download:
                    return 0;
                case NavigationBarButtonKind.Catalog:
                    return 1;
                case NavigationBarButtonKind.AudioBook:
                    return 2;
                case NavigationBarButtonKind.Pen:
                    // Pen and Help drop one slot when the audiobook button is active, and
                    // otherwise move up to fill its place.
                    return 2 + (_navigationButtonsByKind[NavigationBarButtonKind.AudioBook].gameObject.activeSelf ? 1 : 0);
                case NavigationBarButtonKind.Help:
                    return 3 + (_navigationButtonsByKind[NavigationBarButtonKind.AudioBook].gameObject.activeSelf ? 1 : 0);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// This method and ContentScreenToNavigation are inverses for the five known kinds;
        /// AudioBook pairs with ContentScreenKind.Audio, and any other kind maps to None.
        /// </summary>
        public static ContentScreenKind NavigationToContentScreen(NavigationBarButtonKind kind)
        {
            switch (kind)
            {
                case NavigationBarButtonKind.Download:
                    return ContentScreenKind.Download;
                case NavigationBarButtonKind.Catalog:
                    return ContentScreenKind.Catalog;
                case NavigationBarButtonKind.AudioBook:
                    return ContentScreenKind.Audio;
                case NavigationBarButtonKind.Pen:
                    return ContentScreenKind.Pen;
                case NavigationBarButtonKind.Help:
                    return ContentScreenKind.Help;
                default:
                    return ContentScreenKind.None;
            }
        }

        public static NavigationBarButtonKind ContentScreenToNavigation(ContentScreenKind kind)
        {
            switch (kind)
            {
                case ContentScreenKind.Download:
                    return NavigationBarButtonKind.Download;
                case ContentScreenKind.Catalog:
                    return NavigationBarButtonKind.Catalog;
                case ContentScreenKind.Audio:
                    return NavigationBarButtonKind.AudioBook;
                case ContentScreenKind.Pen:
                    return NavigationBarButtonKind.Pen;
                case ContentScreenKind.Help:
                    return NavigationBarButtonKind.Help;
                default:
                    return NavigationBarButtonKind.None;
            }
        }
    }
}
