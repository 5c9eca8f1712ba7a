using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Lucene.Unity;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Facade over the product index: owns the Lucene3D, creates and wakes the indexer and the search
    /// string modifiers, forwards indexing and answers the screens' searches.
    /// </summary>
    public class SearchEngine : MonoBehaviour
    {
        private const int MaxDropdownSuggestions = 10;

        private SearchEngineIndexer _indexer;
        private bool _isIndexing;

        public event Action<float> OnIndexingProgress;
        public event Action OnIndexingComplete;

        public Lucene3D Lucene { get; private set; }

        public void Wake()
        {
            SearchStringModifiers.Wake();
            Lucene = new Lucene3D(Application.persistentDataPath + "/index");
            _indexer = gameObject.AddComponent<SearchEngineIndexer>();
            _indexer.Wake(this);
        }

        public bool NeedsReindexing(Catalog catalog, Language language)
        {
            return _indexer.NeedsReindexing(catalog, language);
        }

        public void IndexCatalog(Catalog catalog, Language language)
        {
            _isIndexing = true;
            _indexer.IndexCatalog(catalog, language);
        }

        public void OnIndexerProgress(float progress)
        {
            OnIndexingProgress?.Invoke(progress);
        }

        public void OnIndexerComplete()
        {
            _isIndexing = false;
            OnIndexingComplete?.Invoke();
        }

        /// <summary>
        /// True once an index exists and no indexing runs.
        /// </summary>
        public bool IsReadyToSearch => !_isIndexing && Lucene != null && Directory.Exists(Lucene.IndexDirectoryPath)
                                       && Directory.GetFiles(Lucene.IndexDirectoryPath, "segments*").Length > 0;

        public bool SearchTextIsValid(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && Lucene.Tokenize(ModifyQuery(text)).Count > 0;
        }

        /// <summary>
        /// Ids of the products whose name or series match, best first.
        /// </summary>
        public List<string> GetDropdownSuggestions(string text, ProductSearchFilter filter)
        {
            return Search(text, filter, SearchEngineIndexer.PRODUCT_INDEX_FIELD_NAME, SearchEngineIndexer.PRODUCT_INDEX_FIELD_SERIES)
                .Take(MaxDropdownSuggestions).ToList();
        }

        /// <summary>
        /// Primary results match by name or series; secondary ones only by description.
        /// </summary>
        public DetailedSearchResult GetDetailedSearchResults(string text, ContentScreenKind kind)
        {
            var filter = kind == ContentScreenKind.Audio ? ProductSearchFilter.Audio : ProductSearchFilter.Product;
            var result = new DetailedSearchResult(null);
            result.PrimaryResultIds = Search(text, filter, SearchEngineIndexer.PRODUCT_INDEX_FIELD_NAME, SearchEngineIndexer.PRODUCT_INDEX_FIELD_SERIES);
            result.SecondaryResultIds = Search(text, filter, SearchEngineIndexer.PRODUCT_INDEX_FIELD_DESCRIPTION)
                .Except(result.PrimaryResultIds).ToList();
            return result;
        }

        private List<string> Search(string text, ProductSearchFilter filter, params string[] fields)
        {
            return Lucene.Search(ModifyQuery(text), fields)
                .Where(document => filter == ProductSearchFilter.All
                                   || document[SearchEngineIndexer.PRODUCT_INDEX_FIELD_KIND] ==
                                   (filter == ProductSearchFilter.Audio ? ProductIndex.KIND_AUDIO : ProductIndex.KIND_PRODUCT))
                .Select(document => document[SearchEngineIndexer.PRODUCT_INDEX_FIELD_ID])
                .Distinct().ToList();
        }

        /// <summary>
        /// The query gets the modifications that product names get in the index.
        /// </summary>
        private static string ModifyQuery(string text)
        {
            return SearchStringModifiers.CollapseSpacesModifier.Apply(ProductIndexNameModification.GetModified(text.Trim()));
        }
    }
}
