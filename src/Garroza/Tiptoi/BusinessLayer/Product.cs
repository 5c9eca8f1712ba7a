using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Represents a Product, e.g. a Book by Garroza. As content is not
    /// stored inside the Product, other pictures etc. can not be loaded.
    /// </summary>
    [Serializable]
    public class Product : JsonSerializable<Product>
    {
        [SerializeField] private string _id;
        [SerializeField] private string _name;
        [SerializeField] private List<string> _categories;
        [SerializeField] private int _ageFrom;
        [SerializeField] private int _ageTo;
        [SerializeField] private string _player;
        [SerializeField] private string _pages;
        [SerializeField] private string _series;
        [SerializeField] private string _shortDescription;
        [SerializeField] private string _description;
        [SerializeField] private List<Picture> _pictures;
        [SerializeField] private string _lookInsideUrl;
        [SerializeField] private string _shopUrl;
        [SerializeField] private List<GameFile> _gameFiles;
        [SerializeField] private string _releaseDate;
        private DateTime _releaseDateDeserialzed;

        public string Id
        {
            get
            {
                return _id;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public List<string> Categories
        {
            get
            {
                return _categories;
            }
        }
        public int AgeFrom
        {
            get
            {
                return _ageFrom;
            }
        }
        public int AgeTo
        {
            get
            {
                return _ageTo;
            }
        }
        public string Player
        {
            get
            {
                return _player;
            }
        }
        public string Pages
        {
            get
            {
                return _pages;
            }
        }
        public string Series
        {
            get
            {
                return _series;
            }
        }
        public string ShortDescription
        {
            get
            {
                return _shortDescription;
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
        }
        public List<Picture> Pictures
        {
            get
            {
                return _pictures;
            }
        }
        public string LookInsideUrl
        {
            get
            {
                return _lookInsideUrl;
            }
        }
        public string ShopUrl
        {
            get
            {
                return _shopUrl;
            }
        }
        public List<GameFile> GameFiles
        {
            get
            {
                return _gameFiles;
            }
        }
        public bool HasGameFiles
        {
            get
            {
                return _gameFiles != null && _gameFiles.Count > 0;
            }
        }

        public DateTime ReleaseDate
        {
            get
            {
                // Same lazy parse as Picture.ModifiedAt: MinValue counts as not parsed yet.
                if (_releaseDateDeserialzed == DateTime.MinValue)
                {
                    _releaseDateDeserialzed = DateTime.Parse(_releaseDate).ToUniversalTime();
                }
                return _releaseDateDeserialzed;
            }
            set { _releaseDateDeserialzed = value; }
        }

        public bool IsLocal
        {
            get
            {
                // A product with no game files counts as not local, so it is never treated as
                // already downloaded.
                if (HasGameFiles)
                {
                    return _gameFiles.All(file => file.IsLocal);
                }

                return false;
            }
        }

        /// <summary>
        /// Creates a Product from a <see cref="ProductSkeleton"/> received from the API.
        /// </summary>
        /// <param name="skeleton">Skeleton to create from.</param>
        /// <returns>The Product, containing the skeleton data.</returns>
        public static Product FromSkeleton(ProductSkeleton skeleton)
        {
            // skeleton.images and skeleton.gameFiles must not be null, or Select throws.
            var result = new Product
            {
                _id = skeleton.id,
                _name = skeleton.name,
                _ageTo = skeleton.ageTo,
                _ageFrom = skeleton.ageFrom,
                _pages = skeleton.pages,
                _player = skeleton.player,
                _series = skeleton.series,
                _shopUrl = skeleton.shopUrl,
                _pictures =
                    skeleton.images.Select(pictureSkeleton => Picture.FromSkeleton(pictureSkeleton)).ToList(),
                _gameFiles =
                    skeleton.gameFiles.Select(gameFileSkeleton => GameFile.FromSkeleton(gameFileSkeleton))
                        .ToList(),
                _categories = skeleton.categories,
                _description = skeleton.description,
                _releaseDate = skeleton.releaseDate,
                _lookInsideUrl = skeleton.lookInsideUrl,
                _shortDescription = skeleton.shortDescription
            };
            result._releaseDateDeserialzed = DateTime.Parse(result._releaseDate).ToUniversalTime();

            return result;
        }

        /// <summary>
        /// Searches for a <see cref="GameFile"/> with the given id.
        /// </summary>
        /// <param name="id">Id of the <see cref="GameFile"/> that is to be searched for.</param>
        /// <returns>The found <see cref="GameFile"/>, if any. Empty, if not.</returns>
        public Optional<GameFile> FindGameFile(int id)
        {
            // _gameFiles must not be null here; Find on a null list throws.
            return Optional<GameFile>.OfNullable(_gameFiles.Find(f => f.Id == id));
        }

        /// <summary>
        /// Searches for a <see cref="GameFile"/> with the given filename.
        /// </summary>
        /// <param name="filename">Filename of the <see cref="GameFile"/> that is to be searched for.</param>
        /// <returns>The found <see cref="GameFile"/>, if any. Empty, if not.</returns>
        public Optional<GameFile> FindGameFile(string filename)
        {
            return Optional<GameFile>.OfNullable(_gameFiles.Find(f => f.FileName == filename));
        }

        /// <summary>
        /// Deletes all files from the local system, corresponding to this product
        /// </summary>
        /// <param name="onComplete">Optional. Called when the product or all of its files have been deleted.</param>
        /// <param name="onError">Optional. Called when a file could not be deleted, or no product was stored locally.</param>
        /// <param name="onProgress">Optional. Called when progress is made while deleting the files.</param>
        /// <returns>Coroutine that executes the deletion process.</returns>
        public IEnumerator DeleteLocalFiles(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // An empty list leaves fileCount at 0, so the loop below ends at once and onComplete
            // runs without any deletion.
            var fileCount = _gameFiles.Count;
            var overallProgress = 0f;
            _gameFiles.ForEach(file =>
            {
                file.DeleteLocalFile(complete =>
                    {
                        // Counts finished files as a float so it can also serve as the progress
                        // base. With 3 files, 1 done and 0.5 progress, the report is 0.5.
                        overallProgress++;
                    }, onError,
                    progress => { if (onProgress != null) { onProgress((overallProgress + progress) / fileCount); } });
            });

            // If any deletion fails without calling complete, this loop never ends.
            while(overallProgress < fileCount)
            {
                yield return null;
            }

			if(onComplete != null)
			{
				onComplete(new object());
			}
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Equality uses only the id, so products from different catalog loads match in
            // Contains and Remove; _id must not be null.
            return obj.GetType() == GetType() && _id.Equals(((Product)obj)._id);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = -1765661424;
                // The hash depends only on _id, matching Equals.
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_id);
                return hashCode;
            }
        }
    }
}
