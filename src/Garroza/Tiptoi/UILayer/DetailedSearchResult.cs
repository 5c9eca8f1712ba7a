/*
 * Holds two lists of result ids. Constructing it with any argument creates two empty lists, while
 * default(DetailedSearchResult) leaves both properties null.
 */
using System;
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public struct DetailedSearchResult
    {
        #region constructible
        public DetailedSearchResult(Object obj)
        {
            PrimaryResultIds = new List<string>();
            SecondaryResultIds = new List<string>();
        }
        #endregion

        #region properties
        public List<string> PrimaryResultIds
        {
            get;
            set;
        }
        public List<string> SecondaryResultIds
        {
            get;
            set;
        }
        #endregion
    }
}
