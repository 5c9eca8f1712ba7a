/*
 * Shows one toggle button per audio category, places the buttons side by side, and keeps exactly
 * one of them selected. Wake must run first because it creates the button dictionary. Localize
 * then publishes the static all/bought tokens and builds the buttons, and OnCatalogUpdate rebuilds
 * them the same way. A click goes through OnFilterButtonClicked to SetActiveFilterButton, which
 * records the category and then calls the owner's callback. SetToDefault selects the "all" button
 * without calling that callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
  public class AudioFilterbar : UIElement {
    #region fields
    /// <summary>
    /// Prefab instantiated once per category label under this element's transform.
    /// </summary>
    [SerializeField, InjectedAsset]
    private GameObject _filterButtonPrefab;

    /// <summary>
    /// Extra width added to each button's preferred text width so the label has room on its sides.
    /// </summary>
    private const float BUTTON_HORIZONTAL_PADDING = 15f;

    /// <summary>
    /// Label of the selected button, read through SelectedCategory; only SetActiveFilterButton
    /// writes it.
    /// </summary>
    [SerializeField, Inline(false)]
    private string _activeCategory;

    /// <summary>
    /// Keyed by the localized label, so the same string serves as dictionary key, button name and
    /// the category compared against CategoryAllToken and CategoryBoughtToken.
    /// </summary>
    private Dictionary<string, CategoryFilterButton> _buttonsByCategory;

    private OnStringButtonClick _onFilterClickCallback;
    #endregion

    #region props
    public string SelectedCategory => _activeCategory;

    /// <summary>
    /// Static tokens that AudioScreen and its filterer read; they stay unset until Localize has
    /// run.
    /// </summary>
    public static string CategoryAllToken { get; set; }

    public static string CategoryBoughtToken { get; set; }

    #endregion

    #region methods

    public void Wake(OnStringButtonClick onFilterClickCallback) {
      _buttonsByCategory = new Dictionary<string, CategoryFilterButton>();
      _onFilterClickCallback = onFilterClickCallback;
    }

    public void Localize() {
      // These lookups use the same keys as the first and last entries of GetLocalizedCategories,
      // so the tokens equal the dictionary keys of the "all" and "bought" buttons.
      CategoryAllToken = LocalizationManager.Instance.Get("product_category_all");
      CategoryBoughtToken = LocalizationManager.Instance.Get("product_audio_category_bought");

      RebuildAndLayout();
    }

    private void RebuildAndLayout() {
      ConstructButtons();
      LayoutButtons();
    }

    private void ConstructButtons() {
      // Old buttons are destroyed first, so repeated Localize or catalog updates leave a single
      // set of buttons.
      if (_buttonsByCategory.Count > 0) {
        DestroyButtons();
      }

      var categories = GetLocalizedCategories();
      for (var i = 0; i < categories.Count; i++) {
        var category = categories[i];
        var buttonName = category;

        var filterButton = _filterButtonPrefab.InstantiateFromPrefabAndGetComponent<CategoryFilterButton>(transform, false, buttonName);
        // Dictionary.Add throws if two categories localize to the same text, so the four labels
        // must be distinct.
        _buttonsByCategory.Add(category, filterButton);

        filterButton.Wake(category, category);
        filterButton.ToggleCallback = OnFilterButtonClicked;
      }
    }

    private void DestroyButtons() {
      foreach (var kvp in _buttonsByCategory) {
        Destroy(kvp.Value.gameObject);
      }

      _buttonsByCategory.Clear();
    }

    private List<string> GetLocalizedCategories() {
      LocalizationManager localizer = LocalizationManager.Instance;
      return new List<string> {
        localizer.Get("product_category_all"),
        localizer.Get("product_audio_category_audiobooks"),
        localizer.Get("product_audio_category_songs"),
        localizer.Get("product_audio_category_bought")
      };
    }

    /// <summary>
    /// Places each button directly after the previous one, at previous x plus previous width.
    /// Example: a first button with text width 85 gets width 100 at x 0; a second with text width
    /// 45 sits at x 100 with width 60; a third starts at x 160. The y position and height are kept.
    /// </summary>
    private void LayoutButtons() {
      var widthOffset = 0f;
      var paddingOffset = 0f;
      var categoryFilterButtons = _buttonsByCategory.Values.ToList();

      for (var i = 0; i < categoryFilterButtons.Count; i++) {
        var currentButton = categoryFilterButtons[i];

        Vector2 size = new Vector2(BUTTON_HORIZONTAL_PADDING + currentButton.TextMesh.PreferredWidth, currentButton.RectTransform.sizeDelta.y);
        Vector2 position = new Vector2(widthOffset + paddingOffset, currentButton.AnchoredPosition.y);

        currentButton.RectTransform.sizeDelta = size;
        currentButton.AnchoredPosition = position;

        widthOffset = currentButton.AnchoredPosition.x;
        paddingOffset = currentButton.RectTransform.sizeDelta.x;
      }
    }

    private void OnFilterButtonClicked(ToggleButton button) {
      SetActiveFilterButton(button as CategoryFilterButton);
    }

    public void SetToDefault() {
      // Requires Localize to have set CategoryAllToken and built the buttons; otherwise the
      // dictionary lookup throws.
      var button = _buttonsByCategory[CategoryAllToken];
      // Passing false selects the button without calling the owner's callback.
      SetActiveFilterButton(button, false);
    }

    public void DisableNotOccuringCategories(List<string> searchResultOccuringCategories) {
      foreach (var kvp in _buttonsByCategory) {
        // The "all" button stays usable even when the search result is empty.
        if (kvp.Key == CategoryAllToken) {
          kvp.Value.IsInteractable = true;
        } else {
          kvp.Value.IsInteractable = searchResultOccuringCategories.Contains(kvp.Key);
        }
      }
    }

    private void SetActiveFilterButton(CategoryFilterButton activeButton, bool userDidClick = true) {
      if (!activeButton.IsToggled) {
        activeButton.SetToggle(true);
      }

      // The selected button stops taking clicks, so clicking it again does nothing.
      // UntoggleAllButtonsExcept turns clicks back on once a different button is chosen.
      activeButton.IsAcceptingClicks = false;

      UntoggleAllButtonsExcept(activeButton);

      // The category is stored before the callback runs because the owner's handler reads
      // SelectedCategory when it refilters.
      _activeCategory = activeButton.Category;
      if (userDidClick) {
        _onFilterClickCallback(activeButton.Category);
      }
    }

    private void UntoggleAllButtonsExcept(CategoryFilterButton button) {
      foreach (var kvp in _buttonsByCategory) {
        if (kvp.Value != button) {
          kvp.Value.SetToggle(false);
          kvp.Value.IsAcceptingClicks = true;
        }
      }
    }

    /// <summary>
    /// Rebuilds the buttons from the current localized labels but leaves _activeCategory unchanged.
    /// </summary>
    public void OnCatalogUpdate() {
      RebuildAndLayout();
    }
    #endregion
  }
}
