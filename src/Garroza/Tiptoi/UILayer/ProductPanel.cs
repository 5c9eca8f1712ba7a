/*
 * Hosts a product grid: Wake builds the ProductLiquidGrid over the serialized grid component and
 * routes its product and download clicks, each carrying a product id, to the two callbacks the
 * owner supplies. DisplayProducts hands the item list to the grid. Between OnShow and OnHide the
 * panel is registered for fallback scrolls, which it passes on to the grid.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductPanel : UIElement, IFallbackScrollable
    {
        [InjectedComponent]
        [SerializeField] private LiquidGridMono _liquidGridMono;
        private ProductLiquidGrid _liquidGrid;

        private OnStringButtonClick _onProductSelectedCallback;
        private OnStringButtonClick _onProductDownloadRequestCallback;

	    public IProductAnimatorSource ProductAnimatorSource => _liquidGrid;
	    public System.Type ScrollingUIType => typeof(ContentScreen);

        public void Wake(
            OnStringButtonClick onProductSelectedCallback,
            OnStringButtonClick onProductDownloadRequestCallback)
        {
            // Wake must precede any other call, since the other methods use the grid created here.
            _liquidGrid = new ProductLiquidGrid ();
            _liquidGrid.Wake(_liquidGridMono, OnProductClicked, OnProductDownloadClicked);
            _onProductDownloadRequestCallback = onProductDownloadRequestCallback;
            _onProductSelectedCallback = onProductSelectedCallback;
        }

        public void DisplayProducts(List<ProductLiquidGridItemData> itemDatas)
        {
            _liquidGrid.Datas = itemDatas;
        }

        /// <summary>
        /// Pair with OnHide so the fallback scroll subscription is removed again.
        /// </summary>
        public void OnShow()
        {
            _liquidGrid.OnShow();
            MouseInputs.Scrolling.SubscribeToFallbackScrolls(this);
        }

        public void OnHide()
        {
            _liquidGrid.OnHide();
            MouseInputs.Scrolling.UnsubscribeFromFallbackScrolls(this);
        }

        private void OnProductClicked(string productId)
        {
            _onProductSelectedCallback(productId);
        }

        private void OnProductDownloadClicked(string productId)
        {
            _onProductDownloadRequestCallback(productId);
        }

        /// <summary>
        /// Scroll events that reach this panel through the fallback subscription are handed
        /// straight to the grid.
        /// </summary>
        public void OnFallbackScroll(PointerEventData data)
        {
            _liquidGrid.OnScroll(data);
        }
    }
}
