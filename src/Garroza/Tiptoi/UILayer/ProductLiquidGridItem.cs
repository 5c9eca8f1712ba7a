/*
 * Displays one product or audio product in the liquid grid, with ProductLiquidGridItemData
 * wrapping exactly one of the two. Wake stores the click callbacks, captures the base font size
 * and the Animator, and wires both ForwardingButtons' pointer events. UpdateDisplay shortens the
 * name to fit the current width, sets the picture and decides whether the download sub button or a
 * state icon applies. Each pointer event raycasts to see which button is on top and fires one
 * animator trigger. Audio items never enable the sub button, and clicks pass the product id to the
 * callbacks given to Wake.
 */
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.ExtensionMethods;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
/**
 * Represents a product item in the liquid grid.
 */
public class ProductLiquidGridItem : LiquidGridItem {

	//-----------------------------------------------------------------------------
	// Private Constants
	//-----------------------------------------------------------------------------
	private const string ANIMATOR_ICON_ENABLED_BOOL = "IconEnabled";
	/// <summary>
	/// These trigger names must match parameters in the item's Animator controller; all of them are
	/// reset before a new one is set.
	/// </summary>
	private const string ANIMATOR_NORMAL_TRIGGER = "Normal";
	private const string ANIMATOR_MAIN_HOVER_TRIGGER = "MainHover";
	private const string ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER = "InstantMainHover";
	private const string ANIMATOR_MAIN_PRESS_TRIGGER = "MainPress";
	private const string ANIMATOR_SUB_HOVER_TRIGGER = "SubHover";
	private const string ANIMATOR_SUB_PRESS_TRIGGER = "SubPress";

	//-----------------------------------------------------------------------------
	// Inspector-assigned Variables
	//-----------------------------------------------------------------------------
	[SerializeField,
	 InjectedComponent(editable: true)]
	private ProductImage _productImage = default;

	[SerializeField,
	 InjectedComponent(editable: true)]
	private ForwardingButton _mainButton = default;

	[SerializeField,
	 InjectedComponent(editable: true)]
	private ForwardingButton _subButton = default;

	[SerializeField,
	 InjectedComponent(editable: true)]
	private Image _productStateIcon = default;

	[SerializeField,
	 InjectedComponent(editable: true)]
	private Image[] _subButtonGraphics = default;

	[SerializeField,
	 InjectedAsset(editable: true),
	 Space]
	private Sprite _alreadyInstalledIcon = default;

	[SerializeField,
	 InjectedAsset(editable: true)]
	private Sprite _alreadyDownloadedIcon = default;

	[SerializeField,
	 InjectedAsset(editable: true)]
	private Sprite _alreadyInQueueIcon = default;

	/// <summary>
	/// Name length allowed at the original width; UpdateDisplay scales it by the ratio of current
	/// to original width.
	/// </summary>
	[Inline,
	 SerializeField,
	 Space]
	private int _textCharacterLimit;

	//-----------------------------------------------------------------------------
	// Private Variables
	//-----------------------------------------------------------------------------
	private OnStringButtonClick _onMainButtonClick;
	private OnStringButtonClick _onSubButtonClick;
	private Animator _animator;
	/// <summary>
	/// Last fired trigger; when it was SubHover or InstantMainHover, hovering the main button uses
	/// the instant hover instead of the animated one.
	/// </summary>
	private string _lastAnimatorTrigger;
	/// <summary>
	/// Set by UpdateSubButton; the SubButtonActive setter shows the sub button only while this is
	/// true.
	/// </summary>
	private bool _isDownloadable;

	//-----------------------------------------------------------------------------
	// Initialization
	//-----------------------------------------------------------------------------
	public void Wake (Dimensions cOriginalDimensions, OnStringButtonClick onMainButtonClick, OnStringButtonClick onSubButtonClick) {
		originalDimensions = cOriginalDimensions;
		_onMainButtonClick = onMainButtonClick;
		_onSubButtonClick = onSubButtonClick;
		// Taken before any resize so the Dimensions setter scales from the unscaled size.
		originalTextSize = textMesh.FontSize;
		textMesh.Color = TiptoiStyleManager.FontColorGrey;
		_animator = gameObject.GetComponent<Animator>();

		// UpdateSubButton and RecalculateAnimation read _animator, so Wake has to run before the
		// first UpdateDisplay.
		InitializeInteraction();
	}

	//-----------------------------------------------------------------------------
	// Update-time Behavior
	//-----------------------------------------------------------------------------
	protected override void UpdateDisplay () {
		string productName = TiptoiStyleManager.GetProductNameWithoutTiptoi(Data.ProductName);

		// Example: width 150, original width 200, limit 20 gives (150 / 200) * 20 = 15 characters.
		int maximumCharacterCount = (int) ((Width / originalDimensions.width) * _textCharacterLimit);

		if (productName.Length > maximumCharacterCount) {
			// The result keeps the limit in total, three fewer name characters plus three dots;
			// with limit 15 a 20-character name becomes 12 characters and "...".
			textMesh.Text = productName.Substring(0, maximumCharacterCount - 3) + "...";
		}
		else {
			textMesh.Text = productName;
		}

		_productImage.Image = Data.productPicture;

		UpdateSubButton();
	}

	private void UpdateSubButton() {
		// Audio items never count as having game files, which hides the sub button graphics and
		// skips all download state below.
		bool hasGameFiles = !ContainsAudio && Data.Product.Get().HasGameFiles;
		// Starts hidden; a later hover through RecalculateAnimation can show it again.
		SubButtonActive = false;

		foreach (Image subButtonGraphic in _subButtonGraphics) {
			subButtonGraphic.gameObject.SetActive(hasGameFiles);
		}

		if (!ContainsAudio) {
			// With a pen connected the product is missing when it is not on the pen; with no pen,
			// when it is not on the PC.
			bool penMissingProduct = TiptoiServices.CurrentPen.IsPresent && !Data.ProductLocationInfo.IsOnPen;
			bool pcMissingProduct = !TiptoiServices.CurrentPen.IsPresent && !Data.ProductLocationInfo.IsOnPc;
			bool isQueued = TiptoiServices.PenController.InstallQueueContains(Data.Product.Get());

			// Downloadable only when missing from that target, not already queued, and having game
			// files.
			_isDownloadable = ((penMissingProduct || pcMissingProduct) && !isQueued) && hasGameFiles;
			
			if (_animator.isActiveAndEnabled && _animator.runtimeAnimatorController != null) {
				// Shows the state icon when there are game files but nothing left to download;
				// skipped when the animator cannot take parameters.
				_animator.SetBool(ANIMATOR_ICON_ENABLED_BOOL, !_isDownloadable && hasGameFiles);
			}

			// Called without event data, this fires Normal and hides the sub button again.
			RecalculateAnimation();

			// No sprite is chosen for a downloadable product, since IconEnabled is false for it.
			if (_isDownloadable) {
				return;
			}

			// Queue state wins over location, so a queued product shows the queue icon even if it
			// is already on the pen.
			if (isQueued) {
				_productStateIcon.sprite = _alreadyInQueueIcon;
			}
			else if (Data.ProductLocationInfo.IsOnPen) {
				_productStateIcon.sprite = _alreadyInstalledIcon;
			}
			else {
				_productStateIcon.sprite = _alreadyDownloadedIcon;
			}
		}
	}

	//-----------------------------------------------------------------------------
	// UI Event Handling
	//-----------------------------------------------------------------------------
	private void InitializeInteraction () {
		_mainButton.PointerDownCallback = OnMainButtonDown;
		_mainButton.PointerUpCallback = OnMainButtonUp;
		_mainButton.PointerEnterCallback = OnMainButtonEnter;
		_mainButton.PointerExitCallback = OnMainButtonExit;
		_mainButton.PointerClickCallback = OnMainButtonClick;

		_subButton.PointerExitCallback = OnSubButtonExit;
		_subButton.PointerEnterCallback = OnSubButtonEnter;
		_subButton.PointerUpCallback = OnSubButtonUp;
		_subButton.PointerDownCallback = OnSubButtonDown;
		_subButton.PointerClickCallback = OnSubButtonClick;

		// Hidden until a hover event and a download state say otherwise.
		SubButtonActive = false;
	}

	private void OnMainButtonDown (PointerEventData eventData) {
		RecalculateAnimation(eventData, PointerClickData.Down);
	}

	private void OnMainButtonUp (PointerEventData eventData) {
		RecalculateAnimation(eventData, PointerClickData.Up);
	}

	private void OnMainButtonEnter (PointerEventData eventData) {
		RecalculateAnimation(eventData);
	}

	private void OnMainButtonExit (PointerEventData eventData) {
		RecalculateAnimation(eventData);
	}

	private void OnMainButtonClick (PointerEventData eventData) {
		_onMainButtonClick(Data.ProductId);
	}

	private void OnSubButtonUp (PointerEventData eventData) {
		RecalculateAnimation(eventData, PointerClickData.Up);
	}

	private void OnSubButtonDown (PointerEventData eventData) {
		RecalculateAnimation(eventData, PointerClickData.Down);
	}

	private void OnSubButtonEnter (PointerEventData eventData) {
		RecalculateAnimation(eventData);
	}

	private void OnSubButtonExit (PointerEventData eventData) {
		RecalculateAnimation(eventData);
	}

	private void OnSubButtonClick (PointerEventData eventData) {
		_onSubButtonClick(Data.ProductId);
	}

	//-----------------------------------------------------------------------------
	// Animation
	//-----------------------------------------------------------------------------
	private void RecalculateAnimation (PointerEventData eventData = null, PointerClickData clickData = PointerClickData.None) {
		// With no runtime controller or an inactive animator, nothing changes, including the sub
		// button visibility.
		if (!_animator.isActiveAndEnabled || _animator.runtimeAnimatorController == null) {
			return;
		}

		// Clears triggers left unconsumed so only the one set below can drive the next transition.
		ResetAnimationTriggers();

		string trigger = "";
		bool mainButtonHovered = false;
		bool subButtonHovered = false;
		bool pointerDown = clickData == PointerClickData.Down;
		
		if (null != eventData) {
			System.Collections.Generic.List<RaycastResult> raycastResults = new System.Collections.Generic.List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, raycastResults);
			// Only the first raycast result is compared, so a hit on any other object, such as a
			// child graphic, leaves both flags false.
			mainButtonHovered = raycastResults.Count != 0 && raycastResults[0].gameObject == _mainButton.gameObject;
			subButtonHovered = raycastResults.Count != 0 && raycastResults[0].gameObject == _subButton.gameObject;
		}

		if (mainButtonHovered) {
			// Moving from the sub button back to the main one, or staying on it after an instant
			// hover, skips the hover animation.
			if (_lastAnimatorTrigger == ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER || _lastAnimatorTrigger == ANIMATOR_SUB_HOVER_TRIGGER) {
				trigger = pointerDown ? ANIMATOR_MAIN_PRESS_TRIGGER : ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER;
			}
			else {
				trigger = pointerDown ? ANIMATOR_MAIN_PRESS_TRIGGER : ANIMATOR_MAIN_HOVER_TRIGGER;
			}

			SubButtonActive = true;
		}
		else if (subButtonHovered) {
			trigger = pointerDown ? ANIMATOR_SUB_PRESS_TRIGGER : ANIMATOR_SUB_HOVER_TRIGGER;
			SubButtonActive = true;
		}
		else {
			// Exit events and calls without event data end here.
			trigger = ANIMATOR_NORMAL_TRIGGER;
			SubButtonActive = false;
		}

		_animator.SetTrigger(trigger);

		// Stored so the next hover on the main button can choose between instant and animated
		// hover.
		_lastAnimatorTrigger = trigger;
	}

	private void ResetAnimationTriggers() {
		if (_animator.isActiveAndEnabled) {
			_animator.ResetTrigger(ANIMATOR_NORMAL_TRIGGER);
			_animator.ResetTrigger(ANIMATOR_MAIN_HOVER_TRIGGER);
			_animator.ResetTrigger(ANIMATOR_INSTANT_MAIN_HOVER_TRIGGER);
			_animator.ResetTrigger(ANIMATOR_MAIN_PRESS_TRIGGER);
			_animator.ResetTrigger(ANIMATOR_SUB_HOVER_TRIGGER);
			_animator.ResetTrigger(ANIMATOR_SUB_PRESS_TRIGGER);
		}
	}

	//-----------------------------------------------------------------------------
	// Properties
	//-----------------------------------------------------------------------------
	private bool SubButtonActive {
		set {
			// Visible only for non-audio, downloadable items while hovered; interactability does
			// not depend on _isDownloadable.
			_subButton.gameObject.SetActive(!ContainsAudio && _isDownloadable && value);
			_subButton.interactable = !ContainsAudio && value;
		}
	}

	public override Dimensions Dimensions {
		set {
			RectTransform.sizeDelta = value.ToVector2();
			// Example: width 100 with original width 200 gives a ratio of 0.5, clamped up to 0.8,
			// so text never shrinks below 80 percent.
			textMesh.FontSize = originalTextSize * Mathf.Max(Width / originalDimensions.width, 0.8f);
		}
	}

	public string ProductId {
		get { return Data.ProductId; }
	}

	private bool ContainsAudio {
		// Null data counts as non-audio.
		get { return Data != null && Data.IsAudio; }
	}

	private ProductLiquidGridItemData Data {
		// The base data cast to this type, or null when it holds another data type.
		get { return data as ProductLiquidGridItemData; }
	}

	public RectTransform ImageRectTransform {
		get { return _productImage.MainImageRectTransform; }
	}
}

/**
 * Represents the data needed to construct a ProductLiquidGridItem instance.
 */
public class ProductLiquidGridItemData : LiquidGridItemData {

	//-----------------------------------------------------------------------------
	// Constructors
	//-----------------------------------------------------------------------------
	public ProductLiquidGridItemData (Product product) {
		// Exactly one of Product and Audio is present, and the getters below branch on IsAudio, so
		// Get is only called on the present one.
		Product = Optional<Product>.Of(product);
		Audio = Optional<AudioProduct>.Empty();
	}

	public ProductLiquidGridItemData (AudioProduct audio) {
		Product = Optional<Product>.Empty();
		Audio = Optional<AudioProduct>.Of(audio);
	}

	//-----------------------------------------------------------------------------
	// Properties
	//-----------------------------------------------------------------------------
	public Optional<Product> Product { get; }

	public Optional<AudioProduct> Audio { get; }

	public bool IsAudio {
		get { return Audio.IsPresent; }
	}

	public string ProductId {
		get { return IsAudio ? Audio.Get().Id : Product.Get().Id; }
	}

	public string ProductName {
		get { return IsAudio ? Audio.Get().Name : Product.Get().Name; }
	}

	public System.Collections.Generic.List<string> ProductCategories {
		get { return IsAudio ? Audio.Get().Categories : Product.Get().Categories; }
	}

	public Picture productPicture {
		// First picture tagged DETAIL, or null when the product has none.
		get { return IsAudio ? Audio.Get().GetPicturesWithTag(Tag.DETAIL).FirstOrDefault() : Product.Get().GetPicturesWithTag(Tag.DETAIL).FirstOrDefault(); }
	}

	public ProductLocationInfo ProductLocationInfo {
		get { return IsAudio ? Audio.Get().GetLocationInfo() : Product.Get().GetLocationInfo(); }
	}
}
}
