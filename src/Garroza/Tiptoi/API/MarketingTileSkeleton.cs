/*
 * JSON record for one marketing tile: text, image, type and target, all plain strings.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class MarketingTileSkeleton : JsonSerializable<MarketingTileSkeleton>
    {
        public string text;
        public string image;
        public string type;
        public string target;
    }
}
