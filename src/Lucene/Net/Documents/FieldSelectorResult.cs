using System;
using System.Linq;

namespace Lucene.Net.Documents
{
    /// <summary>
    /// Provides information about what should be done with this Field 
    /// 
    /// 
    /// </summary>
    public enum FieldSelectorResult
    {

        /// <summary>
        /// Zero is reserved, so a default or unset value never reads as a load instruction. The
        /// explicit numbers pin each member's value, so reordering or inserting members does not
        /// shift LOAD through SIZE_AND_BREAK. The SIZE variants behave like their LOAD counterparts
        /// except for leaving compressed data as it is.
        /// </summary>
        INVALID = 0,


        /// <summary> Load this <see cref="Field" /> every time the document is loaded, reading in the data as it is encountered.
        /// <see cref="Documents.Document.GetField(String)" /> and <see cref="Documents.Document.GetFieldable(String)" /> should not return null.
        /// <p/>
        /// </summary>
        LOAD = 1,

        /// <summary>
        /// Lazily load this <see cref="Field" />.  This means the <see cref="Field" /> is valid, but it may not actually contain its data until
        /// invoked.  <see cref="Documents.Document.GetField(String)" /> SHOULD NOT BE USED.  <see cref="Documents.Document.GetFieldable(String)" /> is safe to use and should
        /// return a valid instance of a <see cref="IFieldable" />.
        /// <p/>
        /// Note, the <see cref="Lucene.Net.Index.IndexReader.Document(int)" /> method will take into account <see cref="FieldSelectorResult.Lazy_Load" /> and set that on
        /// <see cref="Lucene.Net.Index.FieldSelectorResult" /> before returning.  If you use <see cref="Lucene.Net.Index.IndexReader.Document(int, FieldSelector)" /> and return <see cref="Lucene.Net.Documents.FieldSelectorResult.Lazy_Load" />
        /// from a <see cref="FieldSelector.Accept(String)" /> method, you will need to wrap the
        /// <see cref="Lucene.Net.Index.FieldSelectorResult" /> in a <see cref="Lucene.Net.Index.LazyDocument" />
        /// 
        /// </summary>
        LAZY_LOAD = 2,

        /**
        *  Do not load the <see cref="Field" />.  <see cref="Documents.Document.GetField(String)" /> and <see cref="Documents.Document.GetFieldable(String)" /> should return null.
         * <p/>
         * <see cref="IFieldable.IsBinary" /> can be used to determine if a <see cref="Field" /> is binary or not.
        */
        NO_LOAD = 3,

        /**
        * Load this field as in the <see cref="LOAD" /> case, but immediately return from <see cref="Lucene.Net.Index.FieldSelector.Accept(String)" />.
        * The semantics are:
        * Stop and load the <see cref="Documents.Field" />
        * <p/>
        * <see cref="Documents.Document.GetField(String)" /> and <see cref="Documents.Document.GetFieldable(String)" /> should not return null
        */
        LOAD_AND_BREAK = 4,

        /**
         * Behaves much like <see cref="LOAD" /> but does not uncompress any compressed data. This is used for internal purposes.
         * <see cref="Documents.Document.GetField(String)" /> and <see cref="Documents.Document.GetFieldable(String)" /> should not return null
         */
        SIZE = 5,


        /**
        * Behaves much like <see cref="LOAD_AND_BREAK" />, but does not uncompress any compressed data.  This is used for internal purposes.
        * <see cref="Documents.Document.GetField(String)" /> and <see cref="Documents.Document.GetFieldable(String)" /> should not return null
        */
        SIZE_AND_BREAK = 6
    }
}
