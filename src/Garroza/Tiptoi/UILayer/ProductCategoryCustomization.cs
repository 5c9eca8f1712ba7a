/*
 * An immutable value that pairs a product category kind with its localized display text and a
 * sorting index. Its fields are set only by the constructor and read through getters.
 * default(ProductCategoryCustomization) holds the default kind, null text and index 0.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public struct ProductCategoryCustomization
    {
        ProductCategoryKind     _kind;
        string                  _localizedCategory;
        int                     _sortingIndex;

        /// <summary>
        /// The arguments come in the order kind, localized text, sorting index, and each is stored
        /// as given.
        /// </summary>
        public ProductCategoryCustomization(ProductCategoryKind kind , string localizedText , int sortingIndex)
        {
            _kind               = kind;
            _localizedCategory  = localizedText;
            _sortingIndex       = sortingIndex;
        }
        
        #region Getters

        public ProductCategoryKind Kind
        {
            get
            {
                return _kind;
            }
        }

        public string LocalizedCategory
        {
            get
            {
                return _localizedCategory;
            }
        }

        public int SortingIndex 
        {
            get
            {
                return _sortingIndex;
            }
        }

        #endregion
    }
}
