/*
 * Lays out one horizontal, scrollable row of category filter buttons and keeps exactly one of them
 * selected. Wake must run first, since it creates the button map and hooks up the stepper buttons
 * and the ScrollRect. Localize and OnCatalogUpdate rebuild the row in order: they create the
 * buttons, place them side by side, size the scroll content and then show or hide the two
 * steppers. A stepper appears only while a button is clipped on its side. Clicking a stepper
 * shifts the content so that the nearest clipped button fits inside the view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Attributo;
using System.Linq;
namespace Garroza.Tiptoi.UILayer
{
	public class CategoryFilterBar : UIElement
	{
		// ReSharper disable InconsistentNaming
		private const float BUTTON_HORIZONTAL_PADDING = 15f;
		/// <summary>
		/// World-space gap kept between a stepped-to button and the view edge. It is also the
		/// tolerance before a right-hand button counts as clipped.
		/// </summary>
		private const float STEPPER_MARGIN = 0.05f;

		[InjectedAsset(editable: true)]
		[SerializeField] private GameObject _categoryFilterButtonPrefab;
		[InjectedComponent(editable: true)]
		[SerializeField] private RectTransform _scrollViewRect;
		[InjectedComponent(editable: true)]
		[SerializeField] private RectTransform _scrollContentRect;
		[InjectedComponent(editable: true)]
		[SerializeField] private Button _stepLeftButton;
		[InjectedComponent(editable: true)]
		[SerializeField] private Button _stepRightButton;

		/// <summary>
		/// Holds the "all" label and is also the dictionary key of the button that stands for no
		/// filter.
		/// </summary>
		public string localizedCategoryAll;
		// Instantiated and tracked by this class.
		private Dictionary<string, CategoryFilterButton> _buttonsByCategory;
		[Inline(false)]
		[SerializeField] private string _activeCategory;
		// ReSharper restore InconsistentNaming
		#region Invoking
		private OnStringButtonClick _onFilterClickCallback;
		/// <summary>
		/// Set by GetNearestOverflowingButtons and read by the stepper click handlers. Null means
		/// nothing is clipped on that side.
		/// </summary>
		private CategoryFilterButton _nearestOverflowingButtonLeft;
		private CategoryFilterButton _nearestOverflowingButtonRight;
		private ScrollRect _scrollRect;
		#endregion
		#region API
		/// <summary>
		/// Must be called before any other method, because every later step uses the dictionary
		/// created here.
		/// </summary>
		public void Wake(OnStringButtonClick onFilterClickCallback)
		{
			_buttonsByCategory = new Dictionary<string, CategoryFilterButton>();

			_onFilterClickCallback = onFilterClickCallback;
			_stepLeftButton.onClick.AddListener(OnStepLeftClicked);
			_stepRightButton.onClick.AddListener(OnStepRightClicked);
			_scrollRect = _scrollViewRect.GetComponent<ScrollRect>();
			_scrollRect.onValueChanged.AddListener(OnCategoryScrolled);
		}
		
		/// <summary>
		/// A full rebuild is needed because the "all" label is used as a dictionary key, so a
		/// language change alters that key.
		/// </summary>
		public void Localize()
		{
			localizedCategoryAll = LocalizationManager.Instance.Get("product_category_all");

			RebuildAndLayout();
		}

		/// <summary>
		/// The order matters: the content width comes from the button sizes, and the stepper check
		/// needs the final content width and position.
		/// </summary>
		private void RebuildAndLayout()
		{
			ConstructButtons();
			LayoutButtons();
			LayoutScrollContent();
		}

		private void ConstructButtons()
		{
			if (_buttonsByCategory.Count > 0)
			{
				DestroyButtons();
			}

			// The "all" entry goes first, so it is the first button in the row. Dictionary.Add
			// throws if a category name appears twice or matches the "all" label.
			var categories = CatalogManager.Instance.GetCustomSortedProductCategories();
			categories.Insert(0, localizedCategoryAll);
			for (var i = 0; i < categories.Count; i++)
			{
				var category = categories[i];
				var filterButton = GameObjectUtils.InstantiateFromPrefabAndGetComponent<CategoryFilterButton>(
					_categoryFilterButtonPrefab,
					_scrollContentRect,
					false,
					category
				);
				_buttonsByCategory.Add(category, filterButton);
				filterButton.Wake(category, category);
				filterButton.ToggleCallback = OnFilterButtonClicked;
			}
		}

		private void DestroyButtons()
		{
			foreach (var kvp in _buttonsByCategory)
			{
				Destroy(kvp.Value.gameObject);
			}
			_buttonsByCategory.Clear();
		}

		/// <summary>
		/// Each button gets padding plus its preferred text width, and is placed right after the
		/// one before it. For example, text widths of 40 and 60 give widths 55 and 75 at x = 0 and
		/// x = 55, so a third button starts at 130.
		/// </summary>
		private void LayoutButtons()
		{
			var xPositionOffset = 0f;
			var xSizeOffset = 0f;

			var buttons = _buttonsByCategory.Values.ToList();
			for (var i = 0; i < buttons.Count; i++)
			{
				var button = buttons[i];
				var size = new Vector2(BUTTON_HORIZONTAL_PADDING + button.TextMesh.PreferredWidth, button.RectTransform.sizeDelta.y);
				var pos = new Vector2(xPositionOffset + xSizeOffset, button.AnchoredPosition.y);
				
				button.RectTransform.sizeDelta = size;
				button.AnchoredPosition = pos;

				// Reads back the assigned position and width, so the next x is this x plus this
				// width.
				xPositionOffset = button.AnchoredPosition.x;
				xSizeOffset = button.RectTransform.sizeDelta.x;
			}
		}

		private void LayoutScrollContent()
		{
			var xSize = 0f;
			var buttons = _buttonsByCategory.Values.ToList();
			for (var i = 0; i < buttons.Count; i++)
			{
				xSize += buttons[i].RectTransform.sizeDelta.x;
			}
			// With the example widths the content is 130 wide. Its height is taken from this bar's
			// own rect.
			_scrollContentRect.sizeDelta = new Vector2(xSize, RectTransform.sizeDelta.y);
			ResetScrollContentPosition();
			UpdateCategorySteppers();
		}

		private void ResetScrollContentPosition()
		{
			// With content 500 wide and a 300-wide view, the content is shifted by 100. A row
			// narrower than the view gives a negative offset.
			var scrollContentXOffset = (_scrollContentRect.rect.width - _scrollViewRect.rect.width) / 2;
			_scrollContentRect.anchoredPosition = new Vector2(scrollContentXOffset, _scrollContentRect.anchoredPosition.y);
		}
		#endregion
		#region Stepper Magic
		private void UpdateCategorySteppers()
		{
			GetNearestOverflowingButtons();
			_stepLeftButton.gameObject.SetActive(_nearestOverflowingButtonLeft != null);
			_stepRightButton.gameObject.SetActive(_nearestOverflowingButtonRight != null);
		}

		/// <summary>
		/// Corners come in Unity's order (bottom-left, top-left, top-right, bottom-right), so index
		/// 0 gives the left edge and index 3 the right edge. Scanning from the end finds the
		/// rightmost button that starts left of the view. Scanning from the start finds the
		/// leftmost button that ends past the view's right edge.
		/// </summary>
		private void GetNearestOverflowingButtons()
		{
			_nearestOverflowingButtonLeft = null;
			_nearestOverflowingButtonRight = null;
			// there can't be any overflow if all buttons fit into the rect
			if (_scrollViewRect.rect.width >= _scrollContentRect.rect.width)
			{
				// Both fields stay null here, so UpdateCategorySteppers hides both steppers.
				return;
			}
			var stepperBarCorners = new Vector3[4];
			var buttonCorners = new Vector3[4];
			_scrollViewRect.GetWorldCorners(stepperBarCorners);
			var stepperBarLeftXPos = stepperBarCorners[0].x;
			var stepperBarRightXPos = stepperBarCorners[3].x;
			var buttons = _buttonsByCategory.Values.ToList();
			for (var i = buttons.Count-1; i >= 0; i--)
			{
				var button = buttons[i];
				button.RectTransform.GetWorldCorners(buttonCorners);
				if (buttonCorners[0].x < stepperBarLeftXPos)
				{
					_nearestOverflowingButtonLeft = button;
					break;
				}
			}
			for (var i = 0; i < buttons.Count; i++)
			{
				var button = buttons[i];
				button.RectTransform.GetWorldCorners(buttonCorners);
				if (buttonCorners[3].x - STEPPER_MARGIN > stepperBarRightXPos)
				{
					_nearestOverflowingButtonRight = button;
					break;
				}
			}
		}
		#endregion
		#region Filtering

		private void OnFilterButtonClicked(ToggleButton button)
		{
			SetActiveFilterButton(button as CategoryFilterButton);
		}

		private void OnStepLeftClicked()
		{
			if (_nearestOverflowingButtonLeft == null)
			{
				return;
			}
			var buttonPaneCorners = new Vector3[4];
			var buttonCorners = new Vector3[4];
			_scrollViewRect.GetWorldCorners(buttonPaneCorners);
			_nearestOverflowingButtonLeft.RectTransform.GetWorldCorners(buttonCorners);
			// Example: view left edge at 0 and button left edge at -2 give a delta of 2.05. The
			// content moves right, and the button ends up 0.05 inside the view.
			var xDelta = buttonPaneCorners[0].x - (buttonCorners[0].x - STEPPER_MARGIN);
			_scrollContentRect.position += new Vector3(xDelta, 0f, 0f);
		}

		private void OnStepRightClicked()
		{
			if (_nearestOverflowingButtonRight == null)
			{
				return;
			}
			var buttonPaneCorners = new Vector3[4];
			var buttonCorners = new Vector3[4];
			_scrollViewRect.GetWorldCorners(buttonPaneCorners);
			_nearestOverflowingButtonRight.RectTransform.GetWorldCorners(buttonCorners);
			// Example: view right edge at 10 and button right edge at 12 give a delta of -2.05.
			// The content moves left by that amount.
			var xDelta = buttonPaneCorners[3].x - (buttonCorners[3].x + STEPPER_MARGIN);
			_scrollContentRect.position += new Vector3(xDelta, 0f, 0f);
		}

		/// <summary>
		/// Runs on every scroll position change, so stepper visibility tracks drags as well as step
		/// clicks. The argument is not used.
		/// </summary>
		private void OnCategoryScrolled(Vector2 delta)
		{
			UpdateCategorySteppers();
		}

		public void SetToDefault()
		{
			SetCategory(localizedCategoryAll);
		}

		/// <summary>
		/// Fires the filter callback even when called from code, because userDidClick is true. An
		/// unknown category only logs a warning and leaves the selection unchanged.
		/// </summary>
		public void SetCategory(string category)
		{
			if (_buttonsByCategory.ContainsKey(category))
			{
				SetActiveFilterButton(_buttonsByCategory[category], userDidClick: true);
				ResetScrollContentPosition();
				UpdateCategorySteppers();
			}
			else
			{
				Debug.LogWarning(
					$"Tried setting {nameof(category)}={category} as selected, however it doesn't exist."
				);
			}
		}
		
		/// <summary>
		/// The "all" button stays clickable. Every other button is clickable only if its key is in
		/// the list. If the active category loses its results, the selection falls back to "all",
		/// which also invokes the filter callback.
		/// </summary>
		public void DisableNotOccuringCategories(List<string> searchResultOccuringCategories)
		{
			var switchToDefaultFilter = false;
			foreach (var kvp in _buttonsByCategory)
			{
				// "alle Themenbereiche" should be always clickable
				if (kvp.Key == localizedCategoryAll)
				{
					kvp.Value.IsInteractable = true;
					continue;
				}
					
				// set interactable status of the button
				kvp.Value.IsInteractable = searchResultOccuringCategories.Contains(kvp.Key);
				// check if we need to swtich back to the default filter
				if (kvp.Value.IsInteractable)
				{
					continue;
				}
				if (kvp.Value.Category == _activeCategory)
				{
					switchToDefaultFilter = true;
				}
			}
			// we need to switch back to the default filter ("alle Themenbereiche")
			if (switchToDefaultFilter)
			{
				SetCategory(localizedCategoryAll);
			}
		}

		/// <summary>
		/// A non-interactable button is replaced by the "all" button. The chosen button stops
		/// accepting clicks, so tapping it again cannot toggle it off, while every other button is
		/// untoggled and accepts clicks again.
		/// </summary>
		private void SetActiveFilterButton(
			CategoryFilterButton activeButton,
			bool userDidClick = true
		)
		{
			// Only interactable buttons may be toggled.
			// If the button the user clicked/tapped on
			// is not interactable, switch to the default filter button.
			if (!activeButton.IsInteractable)
			{
				activeButton = _buttonsByCategory[localizedCategoryAll];
			}
			// Make sure the active button stays toggled on.
			if (!activeButton.IsToggled)
			{
				activeButton.SetToggle(true);
			}

			activeButton.IsAcceptingClicks = false;
			UntoggleAllButtonsExcept(activeButton);
			_activeCategory = activeButton.Category;

			if (userDidClick)
			{
				// Receives the category string, which is also the dictionary key, so SetCategory
				// can resolve it later.
				_onFilterClickCallback(activeButton.Category);
			}
		}

		private void UntoggleAllButtonsExcept(CategoryFilterButton button)
		{
			foreach (var kvp in _buttonsByCategory)
			{
				if (kvp.Value == button)
				{
					continue;
				}
				kvp.Value.SetToggle(false);
				kvp.Value.IsAcceptingClicks = true;
			}
		}

		public void OnCatalogUpdate()
		{
			RebuildAndLayout();
		}
		#endregion
		#region Getters & Setters
		public string ActiveCategory => _activeCategory;
		#endregion
	}
}
