/*
 * Holds the downloaded catalog of game products, audio products and marketing tiles, and answers
 * lookups over them. FromSkeleton converts each skeleton list through the element types'
 * FromSkeleton methods and localizes marketing tiles to the ManagerService language current at
 * that moment. GenerateGameFileClusters must run before GameFileClusters is read, because the
 * cluster list stays null until then. PreloadPreviewImages and Download are coroutines: they start
 * asynchronous loads whose callbacks shrink a work list, then yield once per frame until that list
 * is empty before calling onComplete.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.API;

namespace Garroza.Tiptoi.BusinessLayer
{
    [Serializable]
    public class Catalog : JsonSerializable<Catalog>
    {
        [SerializeField] private string _modifiedAt;
        [SerializeField] private List<Product> _products;
        [SerializeField] private List<AudioProduct> _audios;
        [SerializeField] private List<MarketingTile> _marketingTiles;
        private DateTime _modifiedAtDeserialized = DateTime.MinValue;
        private List<GameFileCluster> _gameFileClusters;

        public static Catalog FromSkeleton(CatalogSkeleton skeleton) {
            var catalog = new Catalog {
                _modifiedAt = skeleton.modifiedAt,
                _audios = skeleton.audios.Select(AudioProduct.FromSkeleton).ToList(),
                _products = skeleton.products.Select(Product.FromSkeleton).ToList(),
            };
            catalog._marketingTiles = skeleton.marketingTiles.Select((MarketingTileSkeleton tileSkeleton) => {
                return MarketingTile.FromSkeleton(tileSkeleton, UnitySingleton<ManagerService>.Instance.Language);
            }).ToList();
            // The same UTC parse that CalculatePostSerializationValues repeats after a JSON load.
            catalog._modifiedAtDeserialized = DateTime.Parse(catalog._modifiedAt).ToUniversalTime();
            
            return catalog;
        }

        public override void CalculatePostSerializationValues() {
            base.CalculatePostSerializationValues();
            // Restores the non-serialized parsed time after JSON deserialization; a malformed
            // _modifiedAt throws here.
            _modifiedAtDeserialized = DateTime.Parse(_modifiedAt).ToUniversalTime();
        }

        /// <summary>
        /// Rebuilds from scratch on each call, visiting products and their game files in order, so
        /// there is one cluster per distinct URL, listing every product that has a file there.
        /// </summary>
        public void GenerateGameFileClusters() {
            _gameFileClusters = new List<GameFileCluster>();
            _products.ForEach(p => p.GameFiles.ForEach(f => AddProductToClusters(f, p)));
        }

        private void AddProductToClusters(GameFile file, Product product) {
            // Example: if product A has a file at "a.gme" and B one at "A.GME", A's file creates
            // the cluster, which keeps A's GameFile, and B is then appended to that cluster.
            if (!_gameFileClusters.Exists(c => UrlsMatch(c, file))) {
                _gameFileClusters.Add(new GameFileCluster(file));
            }
            _gameFileClusters.First(c => UrlsMatch(c, file)).ConnectedProducts.Add(product);
        }

        private bool UrlsMatch(GameFileCluster cluster, GameFile file) {
            // Case-insensitive under the invariant culture, so URLs that differ only in letter
            // case share a cluster.
            return string.Equals(cluster.GameFile.Url, file.Url, StringComparison.InvariantCultureIgnoreCase);
        }

        public Optional<AudioProduct> FindAudioProduct(string fileName) {
            // A case-sensitive, culture-invariant match; returns the first audio with that file
            // name, or an empty Optional.
            return Optional<AudioProduct>.OfNullable(_audios.Find(a => a.AudioFile.FileName.Equals(fileName, StringComparison.InvariantCulture)));
        }

        public Optional<AudioProduct> FindAudioProductById(string id) {
            return Optional<AudioProduct>.OfNullable(_audios.Find(a => a.Id.Equals(id)));
        }

        public List<Product> GetProductsByInstalledFileNames(List<string> installedFileNames) {
            // Products without game files are dropped first, because All over an empty list is
            // true and would count them as installed. A product with files f1 and f2 is returned
            // only if both names appear in installedFileNames.
            return _products.Where(p => p.GameFiles.Count > 0).Where(p => p.GameFiles.All(g => installedFileNames.Contains(g.FileName))).ToList();
        }

        public Optional<Product> FindProductByGmeId(int oid) {
            // The first product with any game file whose Id equals oid, or an empty Optional.
            return Optional<Product>.OfNullable(_products.Find(p => p.GameFiles.Any(g => g.Id == oid)));
        }

        public Optional<Product> FindProductByGmeFilename(string filename) {
            return Optional<Product>.OfNullable(_products.Find(p => p.GameFiles.Any(g => g.FileName == filename)));
        }

        public List<Product> GetProductsUsingTheSameGameFiles(Product inputProduct) {
            // Returns every product whose game files all appear by name in inputProduct, which can
            // include inputProduct itself; the Count check again keeps out products with no files.
            return Products.Where(p => p.GameFiles.Count != 0).Where(p => p.GameFiles.All(f => inputProduct.FindGameFile(f.FileName).IsPresent)).ToList();
        }


        public IEnumerator PreloadPreviewImages(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null) {
            var overallProgress = 0f;
            // Product pictures come first, then audio pictures, in one list that the callbacks
            // shrink as loads finish.
            var remainingPictures = _products.SelectMany(p => p.Pictures).ToList().Concat(_audios.SelectMany(a => a.Pictures).ToList()).ToList();
            var pictureChunk = new List<Picture>();
            var allPicturesCount = remainingPictures.Count;
            const int chunkSize = 100;
            // With no pictures the loop is skipped and onComplete fires at once.
            while (remainingPictures.Count > 0) {
                if (pictureChunk.Count == 0) {
                    // Starts at most 100 loads at a time; the next chunk starts only after every
                    // picture in the current chunk has reported success or error. For example, 250
                    // pictures load as 100, 100, then 50.
                    pictureChunk = remainingPictures.Take(Mathf.Min(chunkSize, remainingPictures.Count)).ToList();
                    // Iterates a copy because the callbacks remove from pictureChunk, possibly
                    // while this loop is still running.
                    pictureChunk.ToList().ForEach(picture => {
                        picture.GetOrLoadImage(complete => {
                            overallProgress++;
                            remainingPictures.Remove(picture);
                            pictureChunk.Remove(picture);
                        }, error => {
                            onError?.Invoke(error);
                            overallProgress++;
                            remainingPictures.Remove(picture);
                            pictureChunk.Remove(picture);
                        }, progress => onProgress?.Invoke((overallProgress + progress) / allPicturesCount));
                    });
                } else {
                    yield return null;
                }
            }
            onComplete?.Invoke(new object());
        }

        public IEnumerator Download(Product product, OnComplete<Product> onComplete, OnError onError, OnProgress onProgress = null, System.Threading.CancellationTokenSource cancel = null) {
            var overallProgress = 0f;
            // A copy of the file list, so removing finished entries leaves product.GameFiles
            // intact.
            var queue = product.GameFiles.ToList();
            var fileCount = queue.Count;
            product.GameFiles.ForEach(file => {
                file.GetOrLoadFile(path => {
                    overallProgress++;
                    queue.Remove(file);
                }, onError, progress => {
                    // Example: with 4 files, 2 finished and one at 0.5 gives 2.5/4 = 0.625.
                    onProgress?.Invoke((overallProgress + progress) / fileCount);
                }, cancel);
            });

            // Only the completion callback removes entries from queue, so the coroutine waits here
            // until each file has reported completion.
            while (queue.Count != 0) {
                yield return null;
            }
            onComplete?.Invoke(product);
        }

        public DateTime ModifiedAt {
            get {
                // Parses lazily when neither FromSkeleton nor CalculatePostSerializationValues has
                // set the value; setting MinValue forces a re-parse.
                if (_modifiedAtDeserialized == DateTime.MinValue) {
                    _modifiedAtDeserialized = DateTime.Parse(_modifiedAt).ToUniversalTime();
                }
                return _modifiedAtDeserialized;
            }
            set => _modifiedAtDeserialized = value;
        }

        public List<Product> Products => _products;

        /// <summary>
        /// Null until GenerateGameFileClusters has run.
        /// </summary>
        public List<GameFileCluster> GameFileClusters => _gameFileClusters;

        public List<AudioProduct> Audios => _audios;

        public List<MarketingTile> MarketingTiles => _marketingTiles;
    }
}
