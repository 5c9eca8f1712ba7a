/*
 * Turns business-layer catalog objects into the item data lists that the dropdown search bar and
 * the UI grids bind to. Each public method walks its input list in order and produces exactly one
 * item per element. The marketing list is the exception: it reads its tiles straight from the
 * catalog held by CatalogManager and drops any tile whose conversion fails. The Product and
 * AudioProduct overloads differ only in which item constructor or picture tag they use. The class
 * holds no state, so its methods can be called in any order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.UILayer.ExtensionMethods;

namespace Garroza.Tiptoi.UILayer
{
    public class CatalogDataConverter
    {
        /// <summary>
        /// Result order and count match the input: three products give three items in the same
        /// order, and an empty input gives an empty list.
        /// </summary>
        public List<DropdownSearchbarItemData> GetDropdownProductRectItemDatas(List<Product> products)
        {
            List<DropdownSearchbarItemData> datas = new List<DropdownSearchbarItemData>();
            for (int i = 0; i < products.Count; i++)
            {
                datas.Add(ConvertToDropdownSearchbarItemData(products[i]));
            }
            return datas;
        }

        public List<DropdownSearchbarItemData> GetDropdownProductRectItemDatas(List<AudioProduct> audios)
        {
            List<DropdownSearchbarItemData> datas = new List<DropdownSearchbarItemData>();
            for (int i = 0; i < audios.Count; i++)
            {
                datas.Add(ConvertToDropdownSearchbarItemData(audios[i]));
            }
            return datas;
        }

        public List<ProductLiquidGridItemData> GetProductLiquidGridItemDatas(List<Product> products)
        {
            List<ProductLiquidGridItemData> datas = new List<ProductLiquidGridItemData>();
            for (int i = 0; i < products.Count; i++)
            {
                datas.Add(new ProductLiquidGridItemData(products[i]));
            }
            return datas;
        }

        public List<ProductLiquidGridItemData> GetProductLiquidGridItemDatas(List<AudioProduct> audios)
        {
            List<ProductLiquidGridItemData> datas = new List<ProductLiquidGridItemData>();
            for (int i = 0; i < audios.Count; i++)
            {
                datas.Add(new ProductLiquidGridItemData(audios[i]));
            }
            return datas;
        }
        public List<MarketingGridItemData> GetMarketingGridItemDatas()
        {
            var marketingGridItemDatas = new List<MarketingGridItemData>();
            var marketingTiles = CatalogManager.Instance.Accessor.Catalog.Get().MarketingTiles;
            foreach (var tile in marketingTiles)
            {
                // A tile whose target cannot be turned into a URI throws UriFormatException. It is
                // logged with its target and skipped, so five tiles with one bad target yield four
                // items. No other exception type is caught here.
                try
                {
                    marketingGridItemDatas.Add(MarketingGridItemData.FromMarketingTile(tile));
                }
                catch (System.UriFormatException)
                {
                    Debug.LogError("Failed to create MarketingGridItemData from marketingTile with target=" + tile.Target);
                }
            }
            return marketingGridItemDatas;
        }

        public List<InstalledProductGridLayouterItemData> GetInstalledProductGridItemDatas(List<Product> products)
        {
            var datas = new List<InstalledProductGridLayouterItemData>();
            foreach (var product in products)
            {
                datas.Add(new InstalledProductGridLayouterItemData(product));
            }
            return datas;
        }

        /// <summary>
        /// Every license in the list gets the one situation value passed in, so licenses in
        /// different situations need separate calls.
        /// </summary>
        public List<InstalledProductGridLayouterItemData> GetInstalledProductGridItemDatas(List<AudioContentLicense> licenses, AudioLicenseSituation situation)
        {
            var datas = new List<InstalledProductGridLayouterItemData>();
            foreach(var license in licenses)
            {
                datas.Add(new InstalledProductGridLayouterItemData(license, situation));
            }
            return datas;
        }

        /// <summary>
        /// Product entries use the first picture tagged THUMB. If a product has no such picture,
        /// FirstOrDefault supplies the default value instead.
        /// </summary>
        private DropdownSearchbarItemData ConvertToDropdownSearchbarItemData(Product product)
        {
            return new DropdownSearchbarItemData(
                    product.Id,
                    product.Name,
                    product.Categories,
                    product.GetPicturesWithTag(Tag.THUMB).FirstOrDefault()
                    );
        }

        /// <summary>
        /// Audio entries take their picture from the SEARCH tag instead of THUMB, with the same
        /// default when no such picture exists.
        /// </summary>
        private DropdownSearchbarItemData ConvertToDropdownSearchbarItemData(AudioProduct audio)
        {
            return new DropdownSearchbarItemData(
                        audio.Id,
                        audio.Name,
                        audio.Categories,
                        audio.GetPicturesWithTag(Tag.SEARCH).FirstOrDefault()
                        );
        }
    }
}
