/*
 * Shows the current pen with its serial number, firmware and installed content.
 * InstantiateChildren creates a showcase and an installed-products display from prefabs, and it
 * must run before Wake, because Wake passes the configuration handler to both. Every refresh reads
 * TiptoiServices.CurrentPen again. The screen also serves as an animator source by delegating to
 * the installed-products display.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
namespace Garroza.Tiptoi.UILayer
{
	public class PenScreen : ContentScreen, IProductAnimatorSource
	{
		// ReSharper disable InconsistentNaming
		[InjectedComponent(editable: true)]
		[SerializeField] private Transform _penShowcaseContainer;
		[InjectedComponent(editable: true)]
		[SerializeField] private Transform _installedProductsContainer;
		[InjectedAsset(editable: true)]
		[SerializeField] private GameObject _penShowcasePrefab;
		[InjectedAsset(editable: true)]
		[SerializeField] private GameObject _installedProductsDisplayPrefab;
		[Space]
		[InjectedComponent(editable: true)]
		[SerializeField] private TipToiTextMesh _penSerialNumberTextMesh;
		[InjectedComponent(editable: true)]
		[SerializeField] private TipToiTextMesh _penFirmwareTextMesh;

		private PenShowcase _showcase;
		private InstalledProductsDisplay _installedProductsDisplay;
		// ReSharper restore InconsistentNaming
		public override void InstantiateChildren()
		{
			_showcase = GameObjectUtils.InstantiateFromPrefabAndGetComponent<PenShowcase>(
				_penShowcasePrefab,
				_penShowcaseContainer,
				false,
				nameof(PenShowcase)
			);
			_installedProductsDisplay = GameObjectUtils.InstantiateFromPrefabAndGetComponent<InstalledProductsDisplay>(
				_installedProductsDisplayPrefab,
				_installedProductsContainer,
				false,
				nameof(InstalledProductsDisplay)
			);
			// The display creates its own children here too, so its Wake can rely on them.
			_installedProductsDisplay.InstantiateChildren();
		}

		public void Wake(IPenConfigurationHandler penConfigurationHandler)
		{
			base.Wake();
			WakeChildren(penConfigurationHandler);
		}

		private void WakeChildren(IPenConfigurationHandler penConfigurationHandler)
		{
			_installedProductsDisplay.Wake(penConfigurationHandler);
			// The showcase gets only the corrupted-file check callback, not the whole handler.
			_showcase.Wake(penConfigurationHandler.OnCheckAndDeleteCorruptedFilesInput);
		}

		public void Init()
		{
			InitChildren();
		}

		private void InitChildren()
		{
		}

		public override void Localize()
		{
			_installedProductsDisplay.Localize();
			_showcase.Localize();
		}

		public override void Show()
		{
			base.Show();
			// The display is notified before the refresh, so its content is updated once it is
			// visible.
			_installedProductsDisplay.OnShow();
			UpdateDisplay();
		}

		public override void Hide()
		{
			base.Hide();
			_installedProductsDisplay.OnHide();
		}

		/// <summary>
		/// Pen and license changes both trigger the same full refresh.
		/// </summary>
		public void UpdatePen()
		{
			UpdateDisplay();
		}

		public void UpdateLicenses()
		{
			UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			var currentPen = TiptoiServices.CurrentPen;
			
			// Without a pen the showcase receives null, and the labels below are hidden.
			_showcase.Showcase(currentPen.IsPresent ? currentPen.Get() : null);
			_installedProductsDisplay.UpdateDisplay();
			_penSerialNumberTextMesh.Active = currentPen.IsPresent;
			_penFirmwareTextMesh.Active = currentPen.IsPresent;
			// The label texts are set only while a pen is present. When no pen is present the old
			// text stays but is hidden.
			if (currentPen.IsPresent)
			{
				_penSerialNumberTextMesh.Text = string.Format(
					Localizer.Get("footer_pen_serialnumber_format"), 
					currentPen.Get().SerialNumber
				);
				_penFirmwareTextMesh.Text = string.Format(
					Localizer.Get("footer_pen_firmware_format"),
					currentPen.Get().FirmwareDescriptor
				);
			}
		}

		public void OnProductsDeleted(List<Product> products)
		{
			// Forwards each deleted product to the display one at a time, in list order.
			products.ForEach(p => _installedProductsDisplay.OnProductDeleted(p));	
		}

		public void OnAudioDeleted(AudioProduct audio)
		{
			_installedProductsDisplay.OnAudioDeleted(audio);
		}

		/// <summary>
		/// Returns this screen, which implements the interface by delegating each lookup to the
		/// installed-products display.
		/// </summary>
		public IProductAnimatorSource ProductAnimatorSource => this;
		
		public RectTransform GetProductAnimatorSource(Product product)
		{
			return _installedProductsDisplay.GetProductAnimatorSource(product);
		}

		public RectTransform GetLicenseAnimatorSource(AudioContentLicense license)
		{
			return _installedProductsDisplay.GetLicenseAnimatorSource(license);
		}

		public override ContentScreenKind ScreenKind => ContentScreenKind.Pen;

		public InstalledProductsTabKind SelectedTabKind => _installedProductsDisplay.SelectedTabKind;
	}
}
