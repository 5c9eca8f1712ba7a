/*
 * Builds an audio catalog entry from an API skeleton and exposes its data through getters, with
 * JSON round-tripping through the JsonSerializable base. FromSkeleton copies the skeleton's
 * fields, converts its images and audio file through their own FromSkeleton methods, and parses
 * the release date once. After a JSON load the parsed date is not serialized, so ReleaseDate fills
 * it lazily instead. Identity rests on _id alone: Equals and GetHashCode both use it, so two
 * entries with the same id are equal whatever their other fields hold.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.API;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class AudioProduct : JsonSerializable<AudioProduct>
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;
        [SerializeField] private List<string> _categories;
        [SerializeField] private int _ageFrom;
        [SerializeField] private int _ageTo;
        [SerializeField] private string _price;
        [SerializeField] private string _series;
        [SerializeField] private string _shortDescription;
        [SerializeField] private string _description;
        [SerializeField] private List<Picture> _pictures;
        [SerializeField] private string _shopUrl;
        [SerializeField] private string _author;
        [SerializeField] private string _narrator;
        [SerializeField] private string _duration;
        [SerializeField] private string _releaseDate;
        [SerializeField] private AudioFile _audioFile;
        /// <summary>
        /// Not serialized, so it is MinValue after a JSON load; MinValue marks the release date as
        /// not yet parsed.
        /// </summary>
        private DateTime _releaseDateDeserialzed = DateTime.MinValue;

        public static AudioProduct FromSkeleton(AudioProductSkeleton skeleton) {
            var product = new AudioProduct {
                _id = skeleton.id,
                _name = skeleton.name,
                _ageTo = skeleton.ageTo,
                _price = skeleton.price,
                _author = skeleton.author,
                _series = skeleton.series,
                _ageFrom = skeleton.ageFrom,
                _shopUrl = skeleton.shopUrl,
                _duration = skeleton.duration,
                _narrator = skeleton.narrator,
                _pictures = skeleton.images.Select(Picture.FromSkeleton).ToList(),
                _audioFile = AudioFile.FromSkeleton(skeleton.audioFile),
                _categories = skeleton.categories,
                _description = skeleton.description,
                _releaseDate = skeleton.releaseDate,
                _shortDescription = skeleton.shortDescription,
            };
            // Parsed eagerly so skeleton-built products need no later parse; a malformed
            // releaseDate makes DateTime.Parse throw, and FromSkeleton fails with it.
            product._releaseDateDeserialzed = DateTime.Parse(product._releaseDate).ToUniversalTime();
            return product;
        }


        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // An exact type check, so a subclass instance with the same id is not equal.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return this._id.Equals(((AudioProduct)obj)._id);
        }

        public override int GetHashCode() {
            // The hash depends only on _id, which matches Equals; the constant product is just a
            // fixed offset, and the default string comparer hashes a null _id without throwing.
            return unchecked(-346383738 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(_id);
        }

        /// <summary>
        /// Any category exactly equal to "Lieder" (case-sensitive) selects SONGS; every other case,
        /// including an empty category list, selects STORIES.
        /// </summary>
        public AudioFolder AudioFolder => _categories.Any(c => "Lieder".Equals(c)) ? AudioFolder.SONGS : AudioFolder.STORIES;

        public string Id => _id;

        public string Name => _name;

        public List<string> Categories => _categories;

        public int AgeFrom => _ageFrom;

        public int AgeTo => _ageTo;

        public string Price => _price;

        public string Series => _series;

        public string ShortDescription => _shortDescription;

        public string Description => _description;

        public List<Picture> Pictures => _pictures;

        public string ShopUrl => _shopUrl;

        public string Author => _author;

        public string Narrator => _narrator;

        public string Duration => _duration;

        public DateTime ReleaseDate {
            get {
                // Parses lazily for instances loaded from JSON; assigning DateTime.MinValue
                // through the setter makes the next read parse _releaseDate again.
                if (_releaseDateDeserialzed == DateTime.MinValue) {
                    _releaseDateDeserialzed = DateTime.Parse(_releaseDate).ToUniversalTime();
                }
                return _releaseDateDeserialzed;
            }
            set => _releaseDateDeserialzed = value;
        }

        public AudioFile AudioFile => _audioFile;

        /// <summary>
        /// Delegates to the audio file, so _audioFile must be set before this is read.
        /// </summary>
        public bool IsLocal => _audioFile.IsLocal;
    }
}
