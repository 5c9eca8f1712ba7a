/*
 * Top-level catalog JSON: a modification timestamp, lists of game and audio products, marketing
 * tiles, and two plain string lists for bestsellers and recommendations.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class CatalogSkeleton : JsonSerializable<CatalogSkeleton>
    {
        public string modifiedAt;
        public List<ProductSkeleton> products = new List<ProductSkeleton>();
        public List<AudioProductSkeleton> audios = new List<AudioProductSkeleton>();

        public List<string> bestsellers = new List<string>();
        public List<string> recommended = new List<string>();
        public List<MarketingTileSkeleton> marketingTiles = new List<MarketingTileSkeleton>();
    }
}
