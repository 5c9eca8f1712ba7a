/*
 * An immutable record describing one searchable catalog entry, built by SearchEngineIndexer from a
 * product or an audio product. The indexer maps each property to one Lucene field. Name and Series
 * arrive already normalized.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class ProductIndex
    {
        #region constants
        /// <summary>
        /// Stored in the index's kind field so that search hits can tell regular products from
        /// audio products.
        /// </summary>
        public const string KIND_PRODUCT = "Product";
        public const string KIND_AUDIO = "Audio";
        #endregion
        
        #region backing fields
        private string _id;
        private string _name;
        private string _series;
        private string _description;
        private string _kind;
        #endregion
        
        #region constructable
        /// <summary>
        /// Stores the values as given, without validation; shortDescription becomes Description.
        /// </summary>
        public ProductIndex(string id, string name, string series, string shortDescription, string kind)
        {
            _id = id;
            _name = name;
            _series = series;
            _description = shortDescription;
            _kind = kind;
        }
        #endregion
        
        #region properties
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
        public string Series
        {
            get
            {
                return _series;
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
        }
        public string Kind
        {
            get
            {
                return _kind;
            }
        }
        #endregion
    }
}
