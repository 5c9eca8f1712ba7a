/*
 * Builds the Lucene search index for a catalog and keeps a small meta file that decides when a
 * rebuild is due. Wake must run first, since every Lucene access goes through the stored search
 * engine. Callers ask NeedsReindexing, which compares the persisted language, catalog modification
 * time and app version with the current ones. IndexCatalog then wipes the index, turns products
 * and audios into ProductIndex records and starts a coroutine. The progress handler forwards
 * percentages and, on completion, unsubscribes, writes the meta file, clears its busy state and
 * notifies the engine.
 */
using System;
using System.Collections.Generic;
using Lucene.Unity;
using System.IO;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using UnityEngine;
using Object = System.Object;

namespace Garroza.Tiptoi.UILayer
{
    public class SearchEngineIndexer : MonoBehaviour
    {
        #region constants
        /// <summary>
        /// Field names under which ProductIndex values are indexed; they are public so that query
        /// code can use the same names.
        /// </summary>
        public const string PRODUCT_INDEX_FIELD_ID = "id";
        public const string PRODUCT_INDEX_FIELD_NAME = "name";
        public const string PRODUCT_INDEX_FIELD_SERIES = "series";
        public const string PRODUCT_INDEX_FIELD_DESCRIPTION = "description";
        public const string PRODUCT_INDEX_FIELD_KIND = "kind";

        /// <summary>
        /// The meta file sits inside the index directory, so deleting that directory also removes
        /// it.
        /// </summary>
        private const string INDEX_META_FILE_NAME = "IndexMeta";
        private const string INDEX_META_FILE_FORMAT = ".bytes";
        #endregion

        #region backing fields
        private SearchEngine _searchEngine;
        /// <summary>
        /// Non-null only while an indexing run is in progress; IndexCatalog uses it as a busy flag.
        /// </summary>
        private Catalog _currentlyIndexingCatalog;
        /// <summary>
        /// Kept so the language can be written to the meta file when the run completes.
        /// </summary>
        private Language _currentlyIndexingLanguage;
        #endregion

        #region unity life cycle
        public void Wake(SearchEngine searchEngine)
        {
            _searchEngine = searchEngine;
            DefineProductIndexFields();
        }
        #endregion

        #region indexer
        private void DefineProductIndexFields()
        {
            // Id is the primary key. Name and series are indexed and stored so they can be
            // returned, description is searchable but not stored, and kind is stored only, for
            // reading back on hits.
            Lucene.DefineIndexField(PRODUCT_INDEX_FIELD_ID, (ProductIndex e) => e.Id, IndexOptions.PrimaryKey);
            Lucene.DefineIndexField(PRODUCT_INDEX_FIELD_NAME, (ProductIndex e) => e.Name, IndexOptions.IndexTermsAndStore);
            Lucene.DefineIndexField<ProductIndex>(PRODUCT_INDEX_FIELD_SERIES, (e) => e.Series, IndexOptions.IndexTermsAndStore);
            Lucene.DefineIndexField<ProductIndex>(PRODUCT_INDEX_FIELD_DESCRIPTION, (e) => e.Description, IndexOptions.IndexTerms);
            Lucene.DefineIndexField<ProductIndex>(PRODUCT_INDEX_FIELD_KIND, (e) => e.Kind, IndexOptions.StoreOnly);
        }

        // If language, catalog modification date or app version has changed -> reindex
        public bool NeedsReindexing(Catalog catalog, Language managerLanguage)
        {
            // Defaults to true, so a missing directory, a missing meta file or a failed read all
            // cause a rebuild.
            var needsReindexing = true;
            var creationSuccessful = false;
            SearchIndexMeta indexMeta = LoadIndexMetaData(out creationSuccessful);

            if(creationSuccessful)
            {
                needsReindexing = IndexNeedsUpdate(indexMeta, managerLanguage, catalog.ModifiedAt);
            }

            return needsReindexing;
        }

        public void IndexCatalog(Catalog catalog, Language language)
        {
            // A second call while the coroutine is running is logged and ignored rather than
            // queued.
            if (_currentlyIndexingCatalog != null)
            {
                Debug.LogError("Forbidden: Trying to initiate index while another indexing process is being executed.");
                return;
            }

            // Removing the old index also removes its meta file. If this run is interrupted, the
            // next NeedsReindexing call finds no meta file and asks for a rebuild.
            DeleteExistingIndices();

            _currentlyIndexingCatalog = catalog;
            _currentlyIndexingLanguage = language;

            // The @ prefix only marks a verbatim identifier; the type is the ordinary
            // List<ProductIndex>.
            @List<ProductIndex> productIndices = new List<ProductIndex>();
            AddProductIndices(catalog.Products, ref productIndices);
            AddAudioIndices(catalog.Audios, ref productIndices);

            // Subscribes before the coroutine starts so that no progress events are missed. The
            // handler unsubscribes itself on completion.
            Lucene.Progress += OnLuceneIndexingProgress;
            const int numberOfThreads = 13;
            // Returns before indexing finishes; completion is signalled only through
            // OnLuceneIndexingProgress.
            StartCoroutine(Lucene.IndexCoroutine<ProductIndex>(productIndices, numberOfThreads));
        }
        
        private void DeleteExistingIndices()
        {
            // Deletes the directory recursively and recreates it empty. If it did not exist,
            // nothing is created here.
            if (Directory.Exists(IndexDirectoryPath))
            {
                Directory.Delete(IndexDirectoryPath, true);
                Directory.CreateDirectory(IndexDirectoryPath);
            }
        }

        /// <summary>
        /// Reads the layout written by PersistIndexMetaFile: an int language, a long of epoch
        /// milliseconds and an optional int version. success is true only after a full read. Any
        /// exception, such as from a truncated file, is logged and reported as failure.
        /// </summary>
        private SearchIndexMeta LoadIndexMetaData(out bool success)
        {
            success = false;
            SearchIndexMeta indexMeta = null;
            
            if (Directory.Exists(IndexDirectoryPath) && File.Exists(IndexMetaFilePath))
            {
                try
                {
                    using (FileStream fs = new FileStream(IndexMetaFilePath, FileMode.Open))
                    {
                        // The read order must mirror the write order in PersistIndexMetaFile.
                        Language language = (Language)SerializationHelper.ReadIntFromStream(fs);
                        DateTime datetime = DateTimeHelper.FromEpochMillis(SerializationHelper.ReadLongFromStream(fs));
                        String version = "";
                        if (fs.Length == fs.Position) // reached the end of the persisted bytes
                        {
                            // that means, last time the index meta file was updated, the saved bytearray was not that long yet, so we set the app version to a switch value 4.0.0 completely triggering the new update as it is the oldest possible version
                            version = "4.0.0";
                        }
                        else
                        {
                            version = VersionHelper.VersionToString(SerializationHelper.ReadIntFromStream(fs));
                        }
                        
                        indexMeta = new SearchIndexMeta(datetime, language, version);

                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                    success = false;
                }
            }
            
            return indexMeta;
        }

        private bool IndexNeedsUpdate(SearchIndexMeta indexMeta, Language currentLanguage, DateTime currentModifiedAt)
        {
            // The non-short-circuit | evaluates all three comparisons, and any true one requests a
            // rebuild. Both times are compared in whole milliseconds because the persisted value
            // was truncated that way. A current time that differs only below a millisecond
            // therefore does not count as newer.
            bool needsReloading = indexMeta.CatalogLanguage != currentLanguage
                                  | (DateTimeHelper.ToEpochMillis(currentModifiedAt) > DateTimeHelper.ToEpochMillis(indexMeta.CatalogModifiedAt))
                                  | VersionHelper.VersionToInt(indexMeta.ManagerVersion) < VersionHelper.VersionToInt();

            // This is a plain Log message, so it is dropped once LogHelper.Initialize has set the
            // filter to Warning.
            UnityEngine.Debug.Log("IndexNeedsUpdate()=" + needsReloading.ToString() + "\npersistedLanguage=" + indexMeta.CatalogLanguage + ", currentLanguage="
                                  + currentLanguage + "\npersistedDateTime=" + indexMeta.CatalogModifiedAt + ", currentDateTime="
                                  + currentModifiedAt + "\npersistedVersion=" + indexMeta.ManagerVersion + ", currentVersion="
                                  + VersionHelper.Version);
            
            return needsReloading;
        }

        /// <summary>
        /// Names get the full name normalization and series only lose the ® keyword; id and
        /// description are indexed unchanged.
        /// </summary>
        private void AddProductIndices(List<Product> products, ref List<ProductIndex> productIndices)
        {
            foreach (Product product in products)
            {
                ProductIndex documentIndex = new ProductIndex(
                    product.Id,
                    ProductIndexNameModification.GetModified(product.Name),
                    ProductIndexSeriesModification.GetModified(product.Series),
                    product.Description,
                    ProductIndex.KIND_PRODUCT);
                productIndices.Add(documentIndex);
            }
        }

        private void AddAudioIndices(List<AudioProduct> audios, ref List<ProductIndex> productIndices)
        {
            foreach (AudioProduct audio in audios)
            {
                // we do not want to allow multiple modifications for series and names, as series compares as a whole, and name comparison takes series in account for BOOM products
                string audioName = audio.Name;
                // Unlike products, audio names get no puzzle or ß normalization.
                audioName = SearchStringModifiers.RemoveTiptoiModifier.Apply(audioName);
                string audioSeries = audio.Series;
                audioSeries = SearchStringModifiers.RemoveTiptoiModifier.Apply(audioSeries);

                ProductIndex documentIndex = new ProductIndex(
                    audio.Id,
                    audioName,
                    audioSeries,
                    audio.Description,
                    ProductIndex.KIND_AUDIO);
                productIndices.Add(documentIndex);
            }
        }

        /// <summary>
        /// Called only after a completed run, so a valid meta file always describes a finished
        /// index. WriteAllBytes replaces any existing file.
        /// </summary>
        private void PersistIndexMetaFile(Catalog catalog, Language language)
        {
            var processedArray = new byte[0];
            using (MemoryStream ms = new MemoryStream())
            {
                SerializationHelper.WriteIntToStream(ms, (int) language);
                SerializationHelper.WriteLongToStream(ms, DateTimeHelper.ToEpochMillis(catalog.ModifiedAt));
                SerializationHelper.WriteIntToStream(ms, VersionHelper.VersionToInt());
                
                processedArray = ms.ToArray();
            }
            
            File.WriteAllBytes(IndexMetaFilePath, processedArray);
        }
        #endregion

        #region lucene event handling
        private void OnLuceneIndexingProgress(System.Object sender, LuceneProgressEventArgs eventArgs)
        {
            // Events with any other title are ignored.
            if (eventArgs.Title == "Indexing")
            {
                // The cast to int truncates to a whole percent: Count 37 and Total 150 give 24.67,
                // which becomes 24. Mathf.Max then clamps any negative result to 0.
                float indexerProgress = (int)((float)eventArgs.Count / (float)eventArgs.Total * 100);
                indexerProgress = Mathf.Max(indexerProgress, 0);

                SearchEngine.OnIndexerProgress(indexerProgress);

                // We're finished, check whether everything got indexed
                if (eventArgs.Count == eventArgs.Total)
                {
                    Lucene.Progress -= OnLuceneIndexingProgress;
                    OnLuceneIndexingComplete();
                }
            }
        }

        private void OnLuceneIndexingComplete()
        {
            // Persists the meta file before clearing the state, because it reads the catalog and
            // language fields; the cleared state then allows IndexCatalog to run again.
            PersistIndexMetaFile(_currentlyIndexingCatalog, _currentlyIndexingLanguage);
            _currentlyIndexingCatalog = null;
            _currentlyIndexingLanguage = Language.UNINITIALIZED;

            SearchEngine.OnIndexerComplete();
        }
        #endregion

        #region custom properties
        private SearchEngine SearchEngine
        {
            get
            {
                return _searchEngine;
            }
        }
        private Lucene3D Lucene
        {
            get
            {
                return _searchEngine.Lucene;
            }
        }

        private String IndexDirectoryPath
        {
            get
            {
                return Lucene.IndexDirectoryPath;
            }
        }

        private String IndexMetaFilePath
        {
            get
            {
                // For example, an index directory "idx" gives "idx/IndexMeta.bytes".
                return IndexDirectoryPath + "/" + INDEX_META_FILE_NAME + INDEX_META_FILE_FORMAT;
            }
        }
        #endregion
    }
}
