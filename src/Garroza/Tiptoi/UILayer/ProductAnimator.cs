/*
 * Flies a product's picture from the screen element that requested an install to one fixed
 * destination. Wake maps each InstallRequester to its source. Each Animate call instantiates a
 * ProductAnimatorItem under this element, appends an Entry pairing it with the product and the
 * caller's callback, and starts it. Entries form a queue: a finished item removes the oldest
 * entry, destroys that entry's item and runs its callback. The cancel methods stop and destroy
 * either all items, with optional callbacks, or one product's item without its callback.
 */
using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductAnimator : UIElement
    {
        /// <summary>
        /// Exactly one of Product and AudioProduct is present, chosen by the constructor, so the
        /// two cancel lookups can tell the kinds apart.
        /// </summary>
        private struct Entry
        {
            public Entry(Product product, ProductAnimatorItem item, OnAnimationCompleted callback)
            {
                _item = item;
                _callback = callback;
                Product = Common.Optional<Product>.Of(product);
                AudioProduct = Common.Optional<AudioProduct>.Empty();
            }

            public Entry(AudioProduct audio, ProductAnimatorItem item, OnAnimationCompleted callback)
            {
                _item = item;
                _callback = callback;
                Product = Common.Optional<Product>.Empty();
                AudioProduct = Common.Optional<AudioProduct>.Of(audio);
            }

            public Optional<Product> Product { get; }
            public Optional<AudioProduct> AudioProduct { get; }

            private ProductAnimatorItem _item;
            public ProductAnimatorItem item { get { return _item; } }

            private OnAnimationCompleted _callback;
            public OnAnimationCompleted callback { get { return _callback; } }
        }

        [InjectedAsset(true)]
        [SerializeField]
        private GameObject _productAnimatorItemPrefab;

        private UnityEngine.UI.Image _productImage;
        private UnityEngine.RectTransform _productRectTransform;

        private List<Entry> _entries;
        /// <summary>
        /// Holds exactly the six requesters registered in Wake; any other InstallRequester makes
        /// the lookup in Animate throw KeyNotFoundException.
        /// </summary>
        private Dictionary<InstallRequester, IProductAnimatorSource> _sourcesByInstaller;
        private IProductAnimatorDestination _destination;

        public void Wake(
            IProductAnimatorSource downloadSearchSource,
            IProductAnimatorSource downloadNewsFeedSource,
            IProductAnimatorSource catalogScreenSource,
            IProductAnimatorSource penScreenSource,
            IProductAnimatorSource audioScreenSource,
            IProductAnimatorSource productDetailOverlaySource,
            IProductAnimatorDestination destination
        )
        {
            _entries = new List<Entry>();
            _sourcesByInstaller = new Dictionary<InstallRequester, IProductAnimatorSource>();
            _sourcesByInstaller.Add(InstallRequester.DownloadSearchResults, downloadSearchSource);
            _sourcesByInstaller.Add(InstallRequester.DownloadMarketingModule, downloadNewsFeedSource);
            _sourcesByInstaller.Add(InstallRequester.CatalogScreen, catalogScreenSource);
            _sourcesByInstaller.Add(InstallRequester.PenScreen, penScreenSource);
            _sourcesByInstaller.Add(InstallRequester.AudioScreen, audioScreenSource);
            _sourcesByInstaller.Add(InstallRequester.ProductDetailOverlay, productDetailOverlaySource);
            _destination = destination;
        }

        /// <summary>
        /// The start rect comes from the requester's source for this product and the end rect from
        /// the shared destination. OnItemAnimationCompleted is passed instead of onCompleted, so
        /// the queue is updated before the caller is told.
        /// </summary>
        public void Animate(Product product, Picture productPicture, InstallRequester installer, OnAnimationCompleted onCompleted)
        {
            CreateAnimatorItem(product, onCompleted).Animate(
                productPicture,
                _sourcesByInstaller[installer].GetProductAnimatorSource(product),
                _destination.ProductAnimatorDestination,
                OnItemAnimationCompleted
            );
        }

        /// <summary>
        /// Same flow, but the entry is keyed by license.Content so
        /// CancelProductAnimation(AudioProduct) can find it, and the source is asked for the
        /// license's rect.
        /// </summary>
        public void Animate(AudioContentLicense license, Picture productPicture, InstallRequester installer, OnAnimationCompleted onCompleted)
        {
            CreateAnimatorItem(license.Content, onCompleted).Animate(
                productPicture,
                _sourcesByInstaller[installer].GetLicenseAnimatorSource(license),
                _destination.ProductAnimatorDestination,
                OnItemAnimationCompleted
            );
        }

        /// <summary>
        /// Completions are matched by start order, not by item. With A then B running, the first
        /// completion removes A, destroys A's item and calls A's callback. The entry leaves the
        /// list before the callback runs, so a new Animate from inside the callback is queued
        /// behind the remaining entries.
        /// </summary>
        private void OnItemAnimationCompleted()
        {
            var entry = UnshiftEntry();
            Destroy(entry.item.gameObject);
            entry.callback();
        }

        /// <summary>
        /// Empties the queue front to back. Each item is cancelled first so its pending completion
        /// never fires, then destroyed. With ignoreCallbacks false every caller's callback still
        /// runs, in start order.
        /// </summary>
        public void CancelAllAnimations(bool ignoreCallbacks)
        {
            while (_entries.Count > 0)
            {
                var entry = UnshiftEntry();
                entry.item.Cancel();
                Destroy(entry.item.gameObject);

                if (!ignoreCallbacks)
                {
                    entry.callback();
                }
            }
        }

        public void CancelProductAnimation(Product product)
        {
            // The object casts force a reference comparison. With no match FirstOrDefault gives
            // default(Entry), which the Equals check below detects.
            var entry = _entries.FirstOrDefault(x => x.Product.IsPresent && (object)x.Product.Get() == (object)product);
            if (entry.Equals(default(Entry)))
            {
                return;
            }
            // A match is cancelled, removed and destroyed without running its callback.
            entry.item.Cancel();
            _entries.Remove(entry);
            Destroy(entry.item.gameObject);
        }

        public void CancelProductAnimation(AudioProduct audio)
        {
            var entry = _entries.FirstOrDefault(x => x.AudioProduct.IsPresent && (object)x.AudioProduct.Get() == (object)audio);
            if (entry.Equals(default(Entry)))
            {
                return;
            }
            entry.item.Cancel();
            _entries.Remove(entry);
            Destroy(entry.item.gameObject);
        }

        private ProductAnimatorItem CreateAnimatorItem(Product product, OnAnimationCompleted onCompleted)
        {
            var item = _productAnimatorItemPrefab.InstantiateFromPrefabAndGetComponent<ProductAnimatorItem>(RectTransform, false, _productAnimatorItemPrefab.name);
            _entries.Add(new Entry(product, item, onCompleted));
            return item;
        }

        private ProductAnimatorItem CreateAnimatorItem(AudioProduct audio, OnAnimationCompleted onCompleted)
        {
            var item = _productAnimatorItemPrefab.InstantiateFromPrefabAndGetComponent<ProductAnimatorItem>(RectTransform, false, _productAnimatorItemPrefab.name);
            _entries.Add(new Entry(audio, item, onCompleted));
            return item;
        }

        /// <summary>
        /// Removes and returns the oldest entry and throws on an empty list. CancelAllAnimations
        /// checks Count first, and completions come only from items still queued, because cancelled
        /// items stop their wait.
        /// </summary>
        private Entry UnshiftEntry()
        {
            var first = _entries[0];
            _entries.RemoveAt(0);
            return first;
        }
    }
}
