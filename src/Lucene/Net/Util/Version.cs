using System;
using System.Runtime.CompilerServices;

namespace Lucene.Net.Util
{

    /// <summary> Use By certain classes to match version compatibility
    /// across releases of Lucene.
    /// <p/>
    /// WARNING: When changing the version parameter
    /// that you supply to components in Lucene, do not simply
    /// change the version at search-time, but instead also adjust
    /// your indexing code to match, and re-index.
    /// </summary>
    public enum Version
    {
        ///<summary>Match settings and bugs in Lucene's 2.0 release.</summary>
        LUCENE_20,

        ///<summary>Match settings and bugs in Lucene's 2.1 release.</summary>
        LUCENE_21,

        ///<summary>Match settings and bugs in Lucene's 2.2 release.</summary>
        LUCENE_22,

        ///<summary>Match settings and bugs in Lucene's 2.3 release.</summary>
        LUCENE_23,

        ///<summary>Match settings and bugs in Lucene's 2.4 release.</summary>
        LUCENE_24,

        /// <summary>Match settings and bugs in Lucene's 2.9 release.</summary>
        LUCENE_29,

        /// <summary> Match settings and bugs in Lucene's 3.0 release.
        /// 
        /// Use this to get the latest &amp; greatest settings, bug
        /// fixes, etc, for Lucene.
        /// </summary>
        LUCENE_30,

        /// <summary> WARNING: if you use this setting, and then
        /// upgrade to a newer releases of Lucene, sizable changes
        /// may happen.  If backwards compatibility is important
        /// then you should instead explicitly specify an actual
        /// version.
        /// <p/>
        /// If you use this constant then you  may need to
        /// <b>re-index all of your documents</b> when upgrading
        /// Lucene, as the way text is indexed may have changed.
        /// Additionally, you may need to <b>re-test your entire
        /// application</b> to ensure it behaves as expected, as
        /// some defaults may have changed and may break functionality
        /// in your application.
        /// 
        /// Use this to get the latest &amp; greatest settings, bug
        /// fixes, etc, for Lucene.
        /// </summary>
        LUCENE_CURRENT,
    }
}
