/*
 * JSON record for one audio product in the catalog, with descriptive text, an optional audio file,
 * category names and images. Price, duration and release date are kept as strings, not parsed
 * values.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class AudioProductSkeleton : JsonSerializable<AudioProductSkeleton>
    {
        public string id;
        public string name;
        public int ageFrom;

        public string price;
        public string series;
        public string shortDescription;
        public string description;
        public string shopUrl;
        public string author;
        public string narrator;
        public string duration;
        public string releaseDate;
        public AudioFileSkeleton audioFile;

        public List<string> categories = new List<string>();

        /// <summary>
        /// Starts at 99 while ageFrom starts at 0, so a fresh object spans ages 0 to 99 until
        /// values are assigned.
        /// </summary>
        public int ageTo = 99;
        public List<PictureSkeleton> images = new List<PictureSkeleton>();
    }
}
