/*
 * JSON record for one game product in the catalog: descriptive text, shop and look-inside links,
 * category names, images and downloadable game files.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class ProductSkeleton : JsonSerializable<ProductSkeleton>
    {
        public string id;
        public string name;
        public int ageFrom;
        public string player;
        public string pages;
        public string series;
        public string shortDescription;
        public string description;
        public string lookInsideUrl;
        public string shopUrl;
        public string releaseDate;

        public List<string> categories = new List<string>();

        /// <summary>
        /// Starts at 99 while ageFrom starts at 0, so a fresh object spans ages 0 to 99 until
        /// values are assigned.
        /// </summary>
        public int ageTo = 99;
        public List<PictureSkeleton> images = new List<PictureSkeleton>();
        public List<GameFileSkeleton> gameFiles = new List<GameFileSkeleton>();
    }
}
