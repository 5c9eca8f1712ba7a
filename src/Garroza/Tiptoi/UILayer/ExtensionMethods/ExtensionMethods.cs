using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer.ExtensionMethods {
    public static class ExtensionMethods {
        /// <summary>
        /// The pictures carrying the tag, in catalog order; empty when none does.
        /// </summary>
        public static List<Picture> GetPicturesWithTag(this Product product, Tag tag) {
            return product.Pictures.Where(picture => picture.Tags.Contains(tag)).ToList();
        }

        public static List<Picture> GetPicturesWithTag(this AudioProduct audio, Tag tag) {
            return audio.Pictures.Where(picture => picture.Tags.Contains(tag)).ToList();
        }

        /// <summary>
        /// Where the product is now: on this computer, and on the connected pen if there is one.
        /// </summary>
        public static ProductLocationInfo GetLocationInfo(this Product product) {
            return new ProductLocationInfo(product, TiptoiServices.CurrentPen.GetOrElse(null));
        }

        public static ProductLocationInfo GetLocationInfo(this AudioProduct audio) {
            return new ProductLocationInfo(audio, TiptoiServices.CurrentPen.GetOrElse(null));
        }

        public static bool ProductIsOfCategory(this Product product, ProductCategoryKind kind) {
            return CategoryUtility.ProductIsOfCategory(product, kind);
        }
    }
}
