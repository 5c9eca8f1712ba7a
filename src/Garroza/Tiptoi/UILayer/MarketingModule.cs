/*
 * Forwards taps on marketing grid tiles. A selected tile is opened in the manager, a web view or
 * the browser, depending on flags in its data. A download click is passed to the action given to
 * Wake. Wake must run first, because it stores that action and wires both grid callbacks.
 */
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.BusinessLayer;
using TiptoiUILayer.Scripts.Runtime.Utils.Tracking;
using UnityEngine;
using System;
namespace Garroza.Tiptoi.UILayer
{
	public class MarketingModule : UIElement
	{
		#region API
		// ReSharper disable InconsistentNaming
		private Action<string, InstallRequester> _downloadProduct;

		[InjectedComponent(editable: true)]
		[SerializeField] private TipToiTextMesh _headlineTextMesh;
		[InjectedComponent(editable: true)]
		[SerializeField] private MarketingGrid _marketingGrid;
		// ReSharper restore InconsistentNaming
		public void Wake(Action<string, InstallRequester> downloadProduct)
		{
			_downloadProduct = downloadProduct;
			_marketingGrid.Wake(OnItemSelected, OnItemDownloadClicked);
		}

		public void Localize()
		{
			_headlineTextMesh.Text = LocalizationManager.Instance.Get(
				"download_screen_news_headline"
			);
		}
		#endregion
		#region Input handling
		/// <summary>
		/// The flags are checked in a fixed order and the first true one wins. If none is set,
		/// nothing opens, but the tile open is still tracked.
		/// </summary>
		private void OnItemSelected(MarketingGridItem item)
		{
			if (item.Data.OpenInManager)
			{
				OpenContentInManager(item);
			}
			else if (item.Data.OpenInWebView)
			{
				OpenContentInWebView(item);
			}
			else if (item.Data.OpenInBrowser)
			{
				OpenContentInBrowser(item);
			}
			TrackingManager.OpenedMarketingTile(item.Data);
		}

		private void OnItemDownloadClicked(MarketingGridItem item)
		{
			// Calls Get on the tile's Product without checking it first. The request is tagged as
			// coming from the marketing module.
			_downloadProduct(item.Data.Product.Get().Id, InstallRequester.DownloadMarketingModule);
		}

		public void OnScreenDimensionsChanged()
		{
			_marketingGrid.OnScreenDimensionsChanged();
		}

		public void UpdateMarketingItems()
		{
			// Replaces all tile data with the catalog's current marketing items.
			_marketingGrid.ItemDatas = CatalogManager.Instance.DataConverter.GetMarketingGridItemDatas();
		}

		private void OpenContentInManager(MarketingGridItem item)
		{
			TiptoiLinkMessageHandler.Handle(item.Data.Message);
		}

		private void OpenContentInWebView(MarketingGridItem item)
		{
			WebViewController.OpenInWebView(item.Data.MarketingTile.Target);
		}

		private void OpenContentInBrowser(MarketingGridItem item)
		{
			Application.OpenURL(item.Data.MarketingTile.Target);
		}
		#endregion
		#region Getters and Setters
		public IProductAnimatorSource ProductAnimatorSource => _marketingGrid;
		#endregion
	}
}
