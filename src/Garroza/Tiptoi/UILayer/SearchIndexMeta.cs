/*
 * An immutable snapshot of what an index was built from: the catalog modification time, the
 * catalog language and the app version as a string. LoadIndexMetaData creates it from the meta
 * file, and IndexNeedsUpdate compares it with current values. For meta files without a stored
 * version, ManagerVersion is "4.0.0".
 */
using Garroza.Tiptoi.Common;
using System;

namespace Garroza.Tiptoi.UILayer
{
    public class SearchIndexMeta
    {
        #region constructible
        public SearchIndexMeta(DateTime modifiedAt, Language language, string managerVersion)
        {
            CatalogModifiedAt = modifiedAt;
            CatalogLanguage = language;
            ManagerVersion = managerVersion;
        }
        #endregion

        #region properties
        public DateTime CatalogModifiedAt
        {
            get;
            private set;
        }
        public Language CatalogLanguage
        {
            get;
            private set;
        }
        public string ManagerVersion
        {
            get;
            private set;
        }
        #endregion

        #region override
        public override string ToString()
        {
            // Used only for readable log output.
            return String.Format("SearchIndexMeta, CatalogModifiedAt={0}, CatalogLanguage={1}, ManagerVersion={2}", CatalogModifiedAt, CatalogLanguage, ManagerVersion);
        }
        #endregion
    }
}
