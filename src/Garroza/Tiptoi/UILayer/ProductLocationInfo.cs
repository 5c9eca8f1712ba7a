/*
 * A snapshot of whether a product or an audio product is present locally and on a pen, computed
 * once when the struct is constructed. Each constructor fills exactly one of the two Optionals.
 * The matching property returns the item, and the other returns null instead of calling Get on an
 * empty Optional. Later changes to the pen's installed lists are not reflected.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    public struct ProductLocationInfo
    {
        private Optional<Product> _product;
        private Optional<AudioProduct> _audio;
        private bool _isOnPc;
        private bool _isOnPen;
        
        public ProductLocationInfo(Product product, Pen pen)
        {
            _product = Optional<Product>.Of(product);
            _audio = Optional<AudioProduct>.Empty();
            _isOnPc = product.IsLocal;
            // A null pen counts as not installed. The membership test uses the list's own equality
            // check against the given instance.
            _isOnPen = pen != null && pen.InstalledProducts.Contains(product);
        }
        
        public ProductLocationInfo(AudioProduct audio, Pen pen)
        {
            _product = Optional<Product>.Empty();
            _audio = Optional<AudioProduct>.Of(audio);
            _isOnPc = audio.IsLocal;
            // Same rule as for products, checked against the pen's audio list.
            _isOnPen = pen != null && pen.InstalledAudioProducts.Contains(audio);
        }

        public Product Product
        {
            get
            {
                if (_product.IsPresent == false)
                {
                    return null;
                }
                return _product.Get();
            }
        }

        public AudioProduct Audio
        {
            get
            {
                if (_audio.IsPresent == false)
                {
                    return null;
                }
                return _audio.Get();
            }
        }
        
        /// <summary>
        /// True only for instances built with the AudioProduct constructor.
        /// </summary>
        public bool IsAudio
        {
            get
            {
                return _audio.IsPresent;
            }
        }
        
        public bool IsOnPc
        {
            get
            {
                return _isOnPc;
            }
        }

        public bool IsOnPen
        {
            get
            {
                return _isOnPen;
            }
        }
    }
}
