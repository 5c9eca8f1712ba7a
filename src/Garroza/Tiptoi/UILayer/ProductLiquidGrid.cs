/*
 * Product grid variant that passes main and secondary button callbacks to each tile it creates,
 * and can find the tile image for a given product so it can serve as an animation source.
 */
using SolbeVan.Fenvitia.Utilito.Utils;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductLiquidGrid : LiquidGrid<ProductLiquidGridItem, ProductLiquidGridItemData>, IProductAnimatorSource
    {
        OnStringButtonClick _onItemMainButtonClick;
        OnStringButtonClick _onItemSubButtonClick;

        /// <summary>
        /// Callbacks must be set through this overload before OnShow, because tiles capture them
        /// only when created.
        /// </summary>
        public void Wake(LiquidGridMono cLiquidGridMono, OnStringButtonClick onItemMainButtonClick, OnStringButtonClick onItemSubButtonClick) 
        {
            Wake(cLiquidGridMono);
            _onItemMainButtonClick = onItemMainButtonClick;
            _onItemSubButtonClick = onItemSubButtonClick;
        }

        protected override void CreateItem(int itemIndex)
        {
            var item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<ProductLiquidGridItem>(
                ItemPrefab, UnusedItemsContainer, false, "ProductItem" + itemIndex);
            item.Wake(new Dimensions(ItemSizeMax, ItemSizeMin), _onItemMainButtonClick, _onItemSubButtonClick);
            storedItems.Add(item);
        }

        public RectTransform GetProductAnimatorSource(Product product)
        {
            RectTransform source = null;
            // Only tiles in use are searched, so a product that is pooled or scrolled out of view
            // yields null; the first matching tile wins.
            foreach (ProductLiquidGridItem item in usedItems)
            {
                if(item.ProductId == product.Id)
                {
                    source = item.ImageRectTransform;
                    break;
                }
            }
            return source;
        }

        public RectTransform GetLicenseAnimatorSource(AudioContentLicense license)
        {
            // This grid holds no license tiles, so it always returns null.
            return null;
        }
    }
}
