/*
 * Wraps either a product, or an audio license with its situation, for a grid item; the constructor
 * used decides which Optional fields are filled. ResemblesAudioProduct is true exactly when a
 * license is present. Id, Name, Picture and LocationInfo then read from the license content or
 * from the product accordingly.
 */
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.ExtensionMethods;

namespace Garroza.Tiptoi.UILayer
{
    public class InstalledProductGridLayouterItemData : GridLayouterItemData
    {
        public InstalledProductGridLayouterItemData(Product product)
        {
            Product = Optional<Product>.Of(product);
            License = Optional<AudioContentLicense>.Empty();
            LicenseSituation = Optional<AudioLicenseSituation>.Empty();
        }

        public InstalledProductGridLayouterItemData(AudioContentLicense license, AudioLicenseSituation situation)
        {
            Product = Optional<Product>.Empty();
            License = Optional<AudioContentLicense>.Of(license);
            LicenseSituation = Optional<AudioLicenseSituation>.Of(situation);
        }

        #region Public Members
        /// <summary>
        /// Since License has a setter, assigning a license to a product-built instance switches
        /// every property below to the license branch.
        /// </summary>
        public bool ResemblesAudioProduct { get { return License.IsPresent; } }
        public Optional<Product> Product { get; }
        public Optional<AudioContentLicense> License { get; set; }
        public Optional<AudioLicenseSituation> LicenseSituation { get; set; }


        public string Id
        {
            get
            {
                // Id comes from the license itself, not from its content.
                return ResemblesAudioProduct ? License.Get().Id : Product.Get().Id;
            }
        }

        public string Name
        {
            get
            {
                return ResemblesAudioProduct ? License.Get().Content.Name : Product.Get().Name;
            }
        }

        public Picture Picture
        {
            get
            {
                // Takes the first picture tagged DETAIL, or the default value when none has that
                // tag.
                return ResemblesAudioProduct ? License.Get().Content.GetPicturesWithTag(Tag.DETAIL).FirstOrDefault() : Product.Get().GetPicturesWithTag(Tag.DETAIL).FirstOrDefault();
            }
        }

        public ProductLocationInfo LocationInfo
        {
            get
            {
                return ResemblesAudioProduct ? License.Get().Content.GetLocationInfo() : Product.Get().GetLocationInfo();
            }
        }
        #endregion
    }
}
