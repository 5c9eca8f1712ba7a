using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.AppControl.Divisions;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer.Bootup.LanguageInit {
    /// <summary>
    /// The first-start language picker: one toggle per UI language and an OK button that confirms
    /// the toggled one. The texts follow the toggled language.
    /// </summary>
    public class LanguageSelection : UIElement {
        private const string HEAD_KEY = "bootup_language_head";
        private const string MESSAGE_KEY = "bootup_language_message";
        private const string OK_KEY = "bootup_language_ok";

        [InjectedAsset(true)][SerializeField] private GameObject _languageButtonPrefab;

        [InjectedComponent(true)][SerializeField] private RectTransform _buttonsContainer;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _headTextMesh;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _messageTextMesh;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh _okButtonTextMesh;
        [InjectedComponent(true)][SerializeField] private Button _okButton;

        private readonly List<LanguageSelectionButton> _buttons = new List<LanguageSelectionButton>();
        private Optional<Language> _selectedLanguage = Optional<Language>.Empty();

        /// <summary>
        /// Raised with the confirmed language when OK is clicked.
        /// </summary>
        public static event Action<Language> OnLanguageSelected;

        /// <summary>
        /// Builds one button per UI language, in LanguageKind order, and hides the picker.
        /// </summary>
        public void Wake() {
            foreach (LanguageKind kind in Enum.GetValues(typeof(LanguageKind))) {
                if (kind == LanguageKind.none) {
                    continue;
                }

                var button = GameObjectUtils.InstantiateFromPrefabAndGetComponent<LanguageSelectionButton>(
                    _languageButtonPrefab, _buttonsContainer, false, kind + "Button");
                button.AnchoredPosition = new Vector2(button.AnchoredPosition.x, -_buttons.Count * button.Height);
                button.Wake(LanguageHelper.ConvertLanguageKindToLanguage(kind));
                button.ToggleCallback = OnLanguageButtonClick;
                _buttons.Add(button);
            }

            _okButton.onClick.AddListener(OnOkButtonClick);
            Hide();
        }

        /// <summary>
        /// Starts with nothing toggled and the texts in the preferred language; OK stays disabled
        /// until a language is picked.
        /// </summary>
        public void Show() {
            _selectedLanguage = Optional<Language>.Empty();
            _buttons.ForEach(button => button.SetToggle(false));
            _okButton.interactable = false;
            Localize(Localizer.PreferredLanguage);
            Active = true;
        }

        public void Hide() {
            Active = false;
        }

        private void OnLanguageButtonClick(ToggleButton toggleButton) {
            var clicked = (LanguageSelectionButton) toggleButton;
            // Exactly one stays toggled: a second click on the same button does not clear it.
            _buttons.ForEach(button => button.SetToggle(button == clicked));
            _selectedLanguage = Optional<Language>.Of(clicked.Language);
            _okButton.interactable = true;
            Localize(LanguageHelper.ConvertLanguageToLanguageKind(clicked.Language));
        }

        private void OnOkButtonClick() {
            if (_selectedLanguage.IsPresent) {
                OnLanguageSelected?.Invoke(_selectedLanguage.Get());
            }
        }

        private void Localize(LanguageKind kind) {
            _headTextMesh.Text = Localizer.Get(HEAD_KEY, kind);
            _messageTextMesh.Text = Localizer.Get(MESSAGE_KEY, kind);
            _okButtonTextMesh.Text = Localizer.Get(OK_KEY, kind);
            _headTextMesh.OverrideFont(kind);
            _messageTextMesh.OverrideFont(kind);
            _okButtonTextMesh.OverrideFont(kind);
        }
    }
}
