/*
 * Builds the help menu as a grid of items, each pairing a click action, a localized label and a
 * sprite, and hands them to a HelpLiquidGrid. Wake creates the grid and must run before Localize,
 * which fills it. Show and Hide forward visibility to the grid. The items either open a download
 * tutorial overlay or open external pages in the system browser.
 */
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
namespace Garroza.Tiptoi.UILayer
{
	public class HelpScreen : ContentScreen
	{
		#region API
		// ReSharper disable InconsistentNaming
		[InjectedComponent(editable: true)]
		[SerializeField] private TipToiTextMesh _headlineTextMesh;
		[InjectedComponent(editable: true)]
		[SerializeField] private LiquidGridMono _liquidGridMono;

		#region Sprites
		[Space]

		[InjectedAsset(editable: true)]
		[SerializeField] private Sprite _downloadHelpSprite;
		[InjectedAsset(editable: true)]
		[SerializeField] private Sprite _wifiPenHelpSprite;
		[InjectedAsset(editable: true)]
		[SerializeField] private Sprite _legalNoticeSprite;
		[InjectedAsset(editable: true)]
		[SerializeField] private Sprite _termsOfServiceSprite;
		[InjectedAsset(editable: true)]
		[SerializeField] private Sprite _contactSprite;
		[InjectedAsset(editable: true)]
		[SerializeField] private Sprite _helpSprite;
		[InjectedAsset(editable: true)]
		[SerializeField] private SpriteAtlas _itemIconsAtlas;
		#endregion

		/// <summary>
		/// Created in Wake. Every other method assumes it exists.
		/// </summary>
		private HelpLiquidGrid _liquidGrid;
		// ReSharper restore InconsistentNaming
		public override void Wake()
		{
			base.Wake();
			_liquidGrid = new HelpLiquidGrid();
			_liquidGrid.Wake(_liquidGridMono);
			// Needs at least one sprite in the atlas, because index 0 is read.
			var sprites = new Sprite[_itemIconsAtlas.spriteCount];
			_itemIconsAtlas.GetSprites(sprites);
			// Changes only the texture that holds the first sprite. A negative bias makes sampling
			// choose sharper mip levels, so small icons look less blurry.
			sprites[0].texture.mipMapBias = -0.5f;
		}

		public override void Localize()
		{
			_headlineTextMesh.Text = Localizer.Get("help_screen_headline");
			// The list order is the order the items appear in the grid. The list is rebuilt and
			// reassigned on every Localize call, so labels follow the current language.
			var datas = new List<HelpLiquidGridItemData>
			{
				new HelpLiquidGridItemData(
					OnShowDownloadHelp,
					Localizer.Get("help_screen_download_item"),
					_downloadHelpSprite
				),
				new HelpLiquidGridItemData(
					OnShowHelp,
					Localizer.Get("help_screen_help_item"),
					_helpSprite
				),
				new HelpLiquidGridItemData(
					OnShowContact,
					Localizer.Get("help_screen_contact_item"),
					_contactSprite
				),
				new HelpLiquidGridItemData(
					OnShowTermsOfService,
					Localizer.Get("help_screen_terms_of_service_item"),
					_termsOfServiceSprite
				),
				new HelpLiquidGridItemData(
					OnShowLegalNotice,
					Localizer.Get("help_screen_legal_notice_item"),
					_legalNoticeSprite
				),
			};

			if (Localizer.PreferredLanguage == LanguageKind.de)
			{
				var helpItem = new HelpLiquidGridItemData(
					OnShowWifiPenHelp,
					Localizer.Get("help_screen_wifi_pen_help_item"),
					_wifiPenHelpSprite
				);
				// Used only for German. Index 1 places this item right after the download item and
				// ahead of the general help item.
				datas.Insert(1, helpItem);
			}
			
			_liquidGrid.Datas = datas;
		}

		public override void Show()
		{
			base.Show();
			_liquidGrid.OnShow();
			// Without this the grid isn't positioned correctly on this screen.
			_liquidGrid.OnScreenDimensionsChanged();
		}

		public override void Hide()
		{
			base.Hide();
			_liquidGrid.OnHide();
		}
		#endregion

		#region Invoking

		private void OnShowDownloadHelp()
		{
			// Opens the Download tutorial as an overlay inside the app instead of leaving it.
			MainUI.Instance.RequestShowOverlay(
				ContentOverlayKind.Tutorial,
				new TutorialOverlayData(TutorialKind.Download, false),
				null
			);
		}

		private void OnShowWifiPenHelp()
		{
			// Opens a fixed web address, not one supplied by ExternalLinks like the other items.
			Application.OpenURL("http://www.pen-support.example/wlan");
		}

		private void OnShowLegalNotice()
		{
			Application.OpenURL(ExternalLinks.GetLegalNoticeUrl());
		}

		private void OnShowTermsOfService()
		{
			Application.OpenURL(ExternalLinks.GetTermsOfServiceUrl());
		}

		private void OnShowContact()
		{
			Application.OpenURL(ExternalLinks.GetContactUrl());
		}

		private void OnShowHelp()
		{
			Application.OpenURL(ExternalLinks.GetHelpUrul());
		}

		#endregion

		public override ContentScreenKind ScreenKind => ContentScreenKind.Help;
	}
}
