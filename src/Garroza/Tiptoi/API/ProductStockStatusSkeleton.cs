/*
 * JSON stock record for one product: price, priceAT and priceCH kept as strings, plus an
 * availability value and its description.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class ProductStockStatusSkeleton : JsonSerializable<ProductStockStatusSkeleton>
    {
        public string productId;
        public string price;
        public string priceAT;
        public string priceCH;
        public string availabilityDescription;
        public string availability;
    }
}
