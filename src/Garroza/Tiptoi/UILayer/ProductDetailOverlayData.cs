/*
 * Payload for the product detail overlay that wraps either a Product or an AudioProduct. Each
 * constructor fills exactly one of the two Optionals and leaves the other empty. Every shared
 * property branches on ContainsAudioData and reads from whichever is present, and license data is
 * kept only for the audio case.
 */
namespace Garroza.Tiptoi.UILayer
{
    using System.Collections.Generic;
    using System.Linq;
    using Garroza.Tiptoi.BusinessLayer;
    using Garroza.Tiptoi.Common;
    using Garroza.Tiptoi.UILayer.ExtensionMethods;
    using UnityEngine;

    //--------------------------------------------------------------------------
    public class ProductDetailOverlayData : ContentOverlayData
    {
        public Optional<Product> Product { get; private set; }
        public Optional<AudioProduct> Audio { get; private set; }
        public List<AudioContentLicense> Licenses { get; set; }

        public bool ContainsAudioData {
            get { return Audio.IsPresent; }
        }
    
        //----------------------------------------------------------------------
        public ProductDetailOverlayData(Product product)
        {
            this.Product = Optional<Product>.Of(product);
            this.Audio = Optional<AudioProduct>.Empty();
            
            // A plain product always starts with an empty license list.
            Licenses = new List<AudioContentLicense>();
        }

        public ProductDetailOverlayData(AudioProduct audio, List<AudioContentLicense> licenses = null)
        {
            this.Product = Optional<Product>.Empty();
            this.Audio = Optional<AudioProduct>.Of(audio);
            
            // A null list gives an empty list. Otherwise the entries are copied into a new list,
            // so later changes to the caller's list do not reach this object.
            Licenses = licenses == null ? new List<AudioContentLicense>() : new List<AudioContentLicense>(licenses);
        }
        
        //----------------------------------------------------------------------
        public string Id {
            get
            {
                // Since only one Optional is filled, this branch decides which one Get is called
                // on. Calling Get on the empty one is never reached.
                if(!ContainsAudioData)
                {
                    return Product.Get().Id;
                } else
                {
                    return Audio.Get().Id;
                }
            }
        }

        //----------------------------------------------------------------------
        public string Name {
            get
            {
                if(!ContainsAudioData)
                {
                    return Product.Get().Name;
                } else
                {
                    return Audio.Get().Name;
                }
            }
        }

        //----------------------------------------------------------------------
        public string Description {
            get
            {
                if(!ContainsAudioData)
                {
                    return Product.Get().Description;
                } else
                {
                    return Audio.Get().Description;
                }
            }
        }

        //----------------------------------------------------------------------
        public Picture Picture {
            get
            {
                if(!ContainsAudioData)
                {
                    // Returns the first picture tagged DETAIL, or the default value when there is
                    // none.
                    return Product.Get().GetPicturesWithTag(Tag.DETAIL).FirstOrDefault();
                } else
                {
                    return Audio.Get().GetPicturesWithTag(Tag.DETAIL).FirstOrDefault();
                }
            }
        }

        //----------------------------------------------------------------------
        public ProductLocationInfo LocationInfo {
            get
            {
                if(!ContainsAudioData)
                {
                    return Product.Get().GetLocationInfo();
                } else
                {
                    return Audio.Get().GetLocationInfo();
                }
            }
        }

        //----------------------------------------------------------------------
        public bool HasGameFiles {
            get
            {
                // Audio entries always count as having game files. For products, the answer comes
                // from the product itself.
                return ContainsAudioData || Product.Get().HasGameFiles;
            }
        }
    }
}
