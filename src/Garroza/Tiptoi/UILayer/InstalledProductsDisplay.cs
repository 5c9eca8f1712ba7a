/*
 * Builds and drives a two-tab view of installed items, one tab for products and one for audio
 * content, each an instance of the same tab prefab. The owner calls InstantiateChildren, then
 * Wake, then Localize, and pairs OnShow with OnHide so the resize and scroll subscriptions are
 * removed again. Tab buttons route clicks through TrySelectTab, where the audio tab first needs a
 * successful account license check. Item buttons in either tab are forwarded to the pen
 * configuration handler. Delete notifications play an item animation and then refresh both tabs
 * once, after a wait as long as the delete clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;

using Garroza.Tiptoi.BusinessLayer;
using System.Collections;

namespace Garroza.Tiptoi.UILayer
{
	public class InstalledProductsDisplay : UIElement
	{
		#region // non-inlined fields
		[InjectedComponent(true)]
		[SerializeField]
		private Transform _productsTabContainer = null;
		[InjectedComponent(true)]
		[SerializeField]
		private Transform _audiosTabContainer = null;
		[InjectedComponent(true)]
		[SerializeField]
		private Transform _tabButtonsContainer = null;
		[InjectedComponent(true)]
		[SerializeField]
		private ToggleButton _productsTabButton = null;
		[InjectedComponent(true)]
		[SerializeField]
		private ToggleButton _audiosTabButton = null;
		[InjectedComponent(true)]
		[SerializeField]
		private TipToiTextMesh _productsTabButtonTextMesh = null;
		[InjectedComponent(true)]
		[SerializeField]
		private TipToiTextMesh _audiosTabButtonTextMesh = null;

		[InjectedAsset(true)]
		[SerializeField]
		private GameObject _installedProductsTabPrefab = null;
		[InjectedAsset(true)]
		[SerializeField]
		private AnimationClip _productItemDeleteAnimationClip = null;
		#endregion

		#region // built-in inlined values
		/// <summary>
		/// Horizontal gap between the right edge of the products tab button and the left edge of
		/// the audio tab button.
		/// </summary>
		public const float TAB_BUTTON_HORIZONTAL_PADDING = 20f;

		/// <summary>
		/// Top insets applied to each tab's offsetMax.y (negated): 80 when the tab button row is
		/// shown, 34 when it is hidden.
		/// </summary>
		public const float TAB_TOP_OFFSET_BUTTONS_VISIBLE = 80f;
		public const float TAB_TOP_OFFSET_BUTTONS_INVISIBLE = 34f;
		public const float SPACING_HEADING_TO_GRID = 12f;
		public const float SPACING_REGION_TO_REGION = 36f;
		#endregion

		#region // inlined fields
		/// <summary>
		/// Starts as None and only becomes Product once OnShow selects the default tab.
		/// </summary>
		[SerializeField]
		[Inline(false)]
		private InstalledProductsTabKind _selectedTabKind = InstalledProductsTabKind.None;
		#endregion

		#region // private fields
		private InstalledProductsTab _productsTab = null;
		private InstalledProductsTab _audiosTab = null;

		/// <summary>
		/// Receives every install, uninstall and delete-recordings request raised from the tabs.
		/// </summary>
		private IPenConfigurationHandler _penController = null;

		/// <summary>
		/// Non-null only while a post-delete wait is running, so overlapping deletions share one
		/// refresh.
		/// </summary>
		private Coroutine _deleteAnimationCoroutine = null;
		/// <summary>
		/// Static, so every instance shares it, and it is rebuilt from the delete clip length on
		/// each Wake.
		/// </summary>
		private static WaitForSeconds _deleteAnimationWaitForSeconds = null;
		#endregion
		#region // properties
		public InstalledProductsTabKind SelectedTabKind => _selectedTabKind;
		#endregion

		#region // built-in accessors
		public static WaitForSeconds DeleteAnimationSeconds => _deleteAnimationWaitForSeconds;
		#endregion

		#region // public functions
		/// <summary>
		/// Must run before Wake, Localize or UpdateDisplay, because all of them dereference both
		/// tab instances created here from the one prefab.
		/// </summary>
		public void InstantiateChildren()
		{
			_productsTab = GameObjectUtils.InstantiateFromPrefabAndGetComponent<InstalledProductsTab>(
				_installedProductsTabPrefab,
				_productsTabContainer,
				false,
				"InstalledProductsTab"
			);

			_audiosTab = GameObjectUtils.InstantiateFromPrefabAndGetComponent<InstalledProductsTab>(
				_installedProductsTabPrefab,
				_audiosTabContainer,
				false,
				"InstalledAudiosTab"
			);
		}
		public void Wake(IPenConfigurationHandler penController)
		{
			_penController = penController;

			_productsTabButton.Wake();
			_audiosTabButton.Wake();

			_productsTabButton.ToggleCallback = OnTabButtonClicked;
			_audiosTabButton.ToggleCallback = OnTabButtonClicked;

			// Cached once so every delete wait yields the same WaitForSeconds object instead of
			// allocating a new one.
			_deleteAnimationWaitForSeconds = new WaitForSeconds(_productItemDeleteAnimationClip.length);

			WakeChildren();
		}
		private void WakeChildren()
		{
			// Both tabs get the same handlers; each handler tells audio from product items through
			// the item's data, not through the tab that raised it.
			_productsTab.Wake(
				InstalledProductsTabKind.Product,
				OnDeleteFromPenButtonClick,
				OnDeleteFromPCButtonClick,
				OnInstallButtonClick,
				OnDeleteRecordingsButtonClick
			);
			_audiosTab.Wake(
				InstalledProductsTabKind.Audio,
				OnDeleteFromPenButtonClick,
				OnDeleteFromPCButtonClick,
				OnInstallButtonClick,
				OnDeleteRecordingsButtonClick
			);
		}
		public void Localize()
		{
			_productsTabButtonTextMesh.Text = LocalizationManager.Instance.Get("pen_screen_products_tab");
			_audiosTabButtonTextMesh.Text = LocalizationManager.Instance.Get("pen_screen_audios_tab");

			// Runs after the label texts are set, because the button widths come from the new
			// texts' preferred widths.
			LayoutTabButtons();

			_productsTab.Localize();
			_audiosTab.Localize();
		}

		public void OnShow()
		{
			SelectDefaultTab();

			// Each handler added here is removed in OnHide, so calling OnShow twice without OnHide
			// would subscribe twice.
			UserInterfaceController.OnWindowResized += OnWindowResized;

			MouseInputs.Scrolling.SubscribeToFallbackScrolls(_productsTab);
			MouseInputs.Scrolling.SubscribeToFallbackScrolls(_audiosTab);
		}
		public void OnHide()
		{
			UserInterfaceController.OnWindowResized -= OnWindowResized;

			MouseInputs.Scrolling.UnsubscribeFromFallbackScrolls(_productsTab);
			MouseInputs.Scrolling.UnsubscribeFromFallbackScrolls(_audiosTab);
		}

		public void UpdateDisplay()
		{
			// The button row is shown only when the pen supports audio books; when it is hidden,
			// the user cannot reach the audio tab.
			_tabButtonsContainer.gameObject.SetActive(TiptoiServices.PenController.PenSupportsAudioBooks);

			// A negative offsetMax.y pulls the tab's top edge down, for example to 80 units below
			// its anchor when the buttons are visible.
			_productsTab.RectTransform.offsetMax = _productsTab.RectTransform.offsetMax.CloneAndSetY(_tabButtonsContainer.gameObject.activeSelf
				? -TAB_TOP_OFFSET_BUTTONS_VISIBLE
				: -TAB_TOP_OFFSET_BUTTONS_INVISIBLE
			);

			_audiosTab.RectTransform.offsetMax = _audiosTab.RectTransform.offsetMax.CloneAndSetY(_tabButtonsContainer.gameObject.activeSelf
				? -TAB_TOP_OFFSET_BUTTONS_VISIBLE
				: -TAB_TOP_OFFSET_BUTTONS_INVISIBLE
			);

			_productsTab.UpdateDisplay();
			_audiosTab.UpdateDisplay();

			// The tabs were just refreshed, so the item under the latest pointer position is told
			// about the pointer again to restore its hover state.
			PointerEventData pointerEventData = TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData();
			if (pointerEventData is not null)
			{
				GameObject target = pointerEventData.pointerCurrentRaycast.gameObject;
				if (target != null && target.GetComponent<InstalledProductGridLayouterItem>() != null)
				{
					target.GetComponent<InstalledProductGridLayouterItem>().OnPointerStay();
				}
			}
		}

		private void OnWindowResized()
		{
			_productsTab.OnWindowResized();
			_audiosTab.OnWindowResized();
		}
		#endregion

		#region // private functions
		private void LayoutTabButtons()
		{
			// Each button takes the preferred width of its label and keeps its current height.
			_productsTabButton.RectTransform.sizeDelta = new Vector2(_productsTabButtonTextMesh.PreferredWidth, _productsTabButton.RectTransform.sizeDelta.y);
			_audiosTabButton.RectTransform.sizeDelta = new Vector2(_audiosTabButtonTextMesh.PreferredWidth, _audiosTabButton.RectTransform.sizeDelta.y);

			// Places the audio button just right of the products button, for example products at
			// x=0 with width 120 puts audio at x=140.
			_audiosTabButton.RectTransform.anchoredPosition = new Vector2(
				_productsTabButton.AnchoredPosition.x + _productsTabButton.RectTransform.rect.width + TAB_BUTTON_HORIZONTAL_PADDING,
				_productsTabButton.AnchoredPosition.y
			);
		}

		private void SelectDefaultTab()
		{
			SelectTab(InstalledProductsTabKind.Product);
		}

		private void OnTabButtonClicked(ToggleButton button)
		{
			TrySelectTab(GetTabKindByButton(button));
		}

		private void TrySelectTab(InstalledProductsTabKind tabKind)
		{
			// The audio tab opens only after an asynchronous license check, and both selection and
			// refresh happen inside its callback.
			if (tabKind == InstalledProductsTabKind.Audio)
			{
				TiptoiServices.UserController.AccountLicensesValidator.Validate(
					validation => {
						if (validation.IsSuccessful) {
							SelectTab(tabKind);
							UpdateDisplay();
						}
						else {
							// The login popup appears only when the check reports that the user is
							// not logged in; any other failure leaves the current tab selected and
							// shows nothing.
							if (validation.LoggedInResult.IsPresent && !validation.LoggedInResult.Get()) {
								Action actionClicked = () => MainUI.Instance.RequestShowOverlay(ContentOverlayKind.Account, new ContentOverlayData(), null);
								TwoButtonPopupData popupData = new TwoButtonPopupData (
									Localizer.Get ("popup_error_needs_login_head"),
									Localizer.Get ("popup_error_needs_login_message"),
									new PopupButtonData (Localizer.Get ("popup_error_needs_login_confirm"), actionClicked),
									new PopupButtonData (Localizer.Get ("popup_error_needs_login_decline"), null)
								);
								MainUI.Instance.ShowPopup (popupData);
							}
						}
					}
				);
			}
			else
			{
				// Any kind other than Audio is selected at once, without a check.
				SelectTab(tabKind);
			}
		}
		private void SelectTab(InstalledProductsTabKind tabKind)
		{
			// Stored first because UpdateTabButtons reads the field to find which button to mark.
			_selectedTabKind = tabKind;

			UpdateTabButtons();

			switch (tabKind)
			{
				case InstalledProductsTabKind.Product:
					_productsTab.SetSelected(true);
					_audiosTab.SetSelected(false);
					break;

				case InstalledProductsTabKind.Audio:
					_productsTab.SetSelected(false);
					_audiosTab.SetSelected(true);
					break;
			}
		}

		private void UpdateTabButtons()
		{
			ToggleButton selectedButton = GetButtonByTabKind(_selectedTabKind);
			ToggleButton unselectedButton = selectedButton == _productsTabButton ? _audiosTabButton : _productsTabButton;

			selectedButton.SetToggle(true);
			unselectedButton.SetToggle(false);

			// The active tab's button ignores clicks, so clicking the open tab triggers no new
			// selection or license check.
			selectedButton.IsAcceptingClicks = false;
			unselectedButton.IsAcceptingClicks = true;
		}

		private void OnDeleteFromPenButtonClick(InstalledProductGridLayouterItem item)
		{
			if (item.Data.ResemblesAudioProduct)
				_penController.OnUninstallAudioInput(GetAudioOfItem(item));
			else
				_penController.OnUninstallProductInput(GetItemOfProduct(item));
		}
		private void OnDeleteFromPCButtonClick(InstalledProductGridLayouterItem item)
		{
			if (item.Data.ResemblesAudioProduct)
				_penController.OnUninstallAudioInput(GetAudioOfItem(item));
			else
				_penController.OnUninstallProductInput(GetItemOfProduct(item));
		}
		private void OnInstallButtonClick(InstalledProductGridLayouterItem item)
		{
			if (item.Data.ResemblesAudioProduct)
				_penController.OnCopyToPenInput(item.Data.License.Get());
			else
				_penController.OnCopyToPenInput(item.Data.Product.Get());
		}
		private void OnDeleteRecordingsButtonClick ()
		{
			_penController.OnDeleteRecordingsInput();
		}

		public void OnProductDeleted(Product product)
		{
			_productsTab.PlayDeleteAnimation(product);

			// Further deletions during a running wait only start their animation; the one pending
			// refresh covers them all.
			if (_deleteAnimationCoroutine is null)
			{
				_deleteAnimationCoroutine = StartCoroutine(WaitForDeleteAnimCompletion());
			}
		}

		public void OnAudioDeleted(AudioProduct audio)
		{
			_audiosTab.PlayDeleteAnimation(audio);

			if (_deleteAnimationCoroutine is null)
			{
				_deleteAnimationCoroutine = StartCoroutine(WaitForDeleteAnimCompletion());
			}
		}
		private IEnumerator WaitForDeleteAnimCompletion()
		{
			// Waits the length of the delete clip so the animation can finish before UpdateDisplay
			// rebuilds the tab.
			yield return _deleteAnimationWaitForSeconds;

			// Cleared before the refresh so the next deletion can start a new wait.
			_deleteAnimationCoroutine = null;
			UpdateDisplay();
		}
		public RectTransform GetProductAnimatorSource(Product product)
		{
			return _productsTab.GetProductAnimatorSource(product);
		}
		public RectTransform GetLicenseAnimatorSource(AudioContentLicense license)
		{
			// A license is looked up in the audio tab through the same method the products tab
			// uses for products.
			return _audiosTab.GetProductAnimatorSource(license);
		}

		private ToggleButton GetButtonByTabKind(InstalledProductsTabKind kind)
		{
			switch (kind)
			{
				case InstalledProductsTabKind.Product:
					return _productsTabButton;
				case InstalledProductsTabKind.Audio:
					return _audiosTabButton;
			}

			return null;
		}
		/// <summary>
		/// Compares buttons by reference and returns None for a button that belongs to neither tab.
		/// </summary>
		private InstalledProductsTabKind GetTabKindByButton(ToggleButton button)
		{
			if (button == _productsTabButton)
				return InstalledProductsTabKind.Product;

			if (button == _audiosTabButton)
				return InstalledProductsTabKind.Audio;

			return InstalledProductsTabKind.None;
		}
		#endregion

		private Product GetItemOfProduct(InstalledProductGridLayouterItem item)
		{
			// Resolves the product from the catalog by the item's id rather than reading it from
			// the item's data.
			return CatalogManager.Instance.Accessor.GetProduct (item.Data.Id);
		}

		/** Any of the licenses valid on the account would be good enough to unlock the audiobook for installation. */
		private AudioProduct GetAudioOfItem(InstalledProductGridLayouterItem item)
		{
			// Returns null when no license list is present; otherwise it takes the content of one
			// license whose id matches the item.
			if (TiptoiServices.CurrentLicenses.IsPresent) {
				return TiptoiServices.CurrentLicenses.Get ().Where((x) => x.Id == item.Data.Id).GetRandomElement().Content;
			}

			return null;
		}
	}
}
