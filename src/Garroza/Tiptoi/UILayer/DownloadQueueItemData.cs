/*
 * Describes one queued download as either a Product or an AudioProduct, plus its install type.
 * Each constructor fills exactly one of the two. Id, Name and Picture read from the audio product
 * when one is present and otherwise from the product.
 */
namespace Garroza.Tiptoi.UILayer
{
    using Garroza.Tiptoi.BusinessLayer;
    using Garroza.Tiptoi.Common;
    using System.Linq;

    public struct DownloadQueueItemData
    {
        public DownloadQueueItemData(Product product, InstallType installType)
        {
            this.Product = Optional<Product>.Of(product);
            this.Audio = Optional<AudioProduct>.Empty();
            this.InstallType = installType;
        }

        public DownloadQueueItemData(AudioProduct audio, InstallType installType)
        {
            this.Product = Optional<Product>.Empty();
            this.Audio = Optional<AudioProduct>.Of(audio);
            this.InstallType = installType;
        }

        public Optional<Product> Product { get; }

        public Optional<AudioProduct> Audio { get; }

        public string Id
        {
            get
            {
                // Calls Product.Get() whenever Audio is empty, so Id and Name expect one of the
                // two to be filled.
                return (!this.ResemblesAudioProduct ? this.Product.Get().Id : this.Audio.Get().Id);
            }
        }

        public string Name
        {
            get
            {
                return (!this.ResemblesAudioProduct ? this.Product.Get().Name : this.Audio.Get().Name);
            }
        }

        public Picture Picture
        {
            get
            {
                // Gives the first picture tagged DETAIL, or the default when there is none.
                return (!this.ResemblesAudioProduct
                    ? ExtensionMethods.ExtensionMethods.GetPicturesWithTag(this.Product.Get(), Tag.DETAIL).FirstOrDefault<Picture>()
                    : ExtensionMethods.ExtensionMethods.GetPicturesWithTag(this.Audio.Get(), Tag.DETAIL).FirstOrDefault<Picture>());
            }
        }

        /// <summary>
        /// True when the entry was built from an AudioProduct.
        /// </summary>
        public bool ResemblesAudioProduct
        {
            get
            {
                return this.Audio.IsPresent;
            }
        }

        public InstallType InstallType { get; set; }
    }
}
