using System;
using Directory = Lucene.Net.Store.Directory;
using FieldInfo = Lucene.Net.Index.FieldInfo;
using FieldInfos = Lucene.Net.Index.FieldInfos;
using AbstractField = Lucene.Net.Documents.AbstractField;
using IndexReader = Lucene.Net.Index.IndexReader;
using TermDocs = Lucene.Net.Index.TermDocs;

using TermEnum = Lucene.Net.Index.TermEnum;


namespace Lucene.Net.Search
{
	
	/// <summary> Expert: Maintains caches of term values.
	/// 
	/// <p/>Created: May 19, 2004 11:13:14 AM
	/// 
	/// </summary>
	/// <since> lucene 1.4
	/// </since>
	/// <seealso cref="Lucene.Net.Util.FieldCacheSanityChecker">
	/// </seealso>
	public interface FieldCache
	{
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none is found,
		/// reads the terms in <c>field</c> as a single byte and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the single byte values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		sbyte[] GetBytes(IndexReader reader, System.String field);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none is
		/// found, reads the terms in <c>field</c> as bytes and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document has in the
		/// given field.
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the bytes.
		/// </param>
		/// <param name="parser"> Computes byte for string values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		sbyte[] GetBytes(IndexReader reader, System.String field, ByteParser parser);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none is found,
		/// reads the terms in <c>field</c> as shorts and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the shorts.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		short[] GetShorts(IndexReader reader, System.String field);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none is found,
		/// reads the terms in <c>field</c> as shorts and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the shorts.
		/// 
		/// </param>
		/// <param name="parser">Computes short for string values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		short[] GetShorts(IndexReader reader, System.String field, ShortParser parser);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if
		/// none is found reads the terms in <c>field</c> as integers and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the integers.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		int[] GetInts(IndexReader reader, System.String field);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none
		/// is found reads the terms in <c>field</c> as integers and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the integers.
		/// 
		/// </param>
		/// <param name="parser">Computes integer for string values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		int[] GetInts(IndexReader reader, System.String field, IntParser parser);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if
		/// none is found reads the terms in <c>field</c> as floats and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the floats.
		/// 
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		float[] GetFloats(IndexReader reader, System.String field);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if
		/// none is found reads the terms in <c>field</c> as floats and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the floats.
		/// 
		/// </param>
		/// <param name="parser">Computes float for string values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		float[] GetFloats(IndexReader reader, System.String field, FloatParser parser);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none is
		/// found reads the terms in <c>field</c> as longs and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the longs.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		long[] GetLongs(IndexReader reader, System.String field);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if none is
		/// found reads the terms in <c>field</c> as longs and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the longs.
		/// </param>
		/// <param name="parser">Computes integer for string values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		long[] GetLongs(IndexReader reader, System.String field, LongParser parser);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if
		/// none is found reads the terms in <c>field</c> as integers and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the doubles.
		/// 
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		double[] GetDoubles(IndexReader reader, System.String field);
		
		/// <summary> Checks the internal cache for an appropriate entry, and if
		/// none is found reads the terms in <c>field</c> as doubles and returns an array
		/// of size <c>reader.maxDoc()</c> of the value each document
		/// has in the given field.
		/// 
		/// </summary>
		/// <param name="reader"> Used to get field values.
		/// </param>
		/// <param name="field">  Which field contains the doubles.
		/// 
		/// </param>
		/// <param name="parser">Computes integer for string values.
		/// </param>
		/// <returns> The values in the given field for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		double[] GetDoubles(IndexReader reader, System.String field, DoubleParser parser);
		
		/// <summary>Checks the internal cache for an appropriate entry, and if none
		/// is found reads the term values in <c>field</c> and returns an array of
		/// size <c>reader.maxDoc()</c> containing the value each document
		/// has in the given field.
		/// </summary>
		/// <param name="reader">Used to get field values.
		/// </param>
		/// <param name="field"> Which field contains the strings.
		/// </param>
		/// <returns>The values in the given field for each document.
		/// </returns>
		/// <throws> IOException If any error occurs. </throws>
		System.String[] GetStrings(IndexReader reader, System.String field);
		
		/// <summary>Checks the internal cache for an appropriate entry, and if none
		/// is found reads the term values in <c>field</c> and returns
		/// an array of them in natural order, along with an array telling
		/// which element in the term array each document uses.
		/// </summary>
		/// <param name="reader">  Used to get field values.
		/// </param>
		/// <param name="field"> Which field contains the strings.
		/// </param>
		/// <returns> Array of terms and index into the array for each document.
		/// </returns>
		/// <throws>  IOException  If any error occurs. </throws>
		StringIndex GetStringIndex(IndexReader reader, System.String field);
		
		/// <summary> EXPERT: Generates an array of CacheEntry objects representing all items 
		/// currently in the FieldCache.
		/// <p/>
		/// NOTE: These CacheEntry objects maintain a strong reference to the 
		/// Cached Values.  Maintaining references to a CacheEntry the Lucene
		/// FieldCache object using the entry is not referencing will not allow
		/// the cache entry, or its values to be garbage collected.
		/// <p/>
		/// <b>NOTE: This API is experimental and subject to change without notice.</b>
		///  
		/// </summary>
		/// <returns> An array of FieldCache.CacheEntry objects 
		/// </returns>
		CacheEntry[] GetCacheEntries();
		
		/// <summary> EXPERT: Instructs the FieldCache to forcibly expunge all entries 
		/// from the underlying caches.  This is intended only to be used for 
		/// test methods as a way to ensure a known base state of the Cache
		/// (with out needing to rely on GC to free WeakReferences). 
		/// It should not be relied on for "Cache maintenance" in general 
		/// application code.
		/// <p/>
		/// <b>NOTE: This API is experimental and subject to change without notice.</b>
		/// </summary>
		void  PurgeAllCaches();
		
		/// <summary> Expert: drops all cache entries associated with this 
		/// reader.  NOTE: this reader must precisely match the 
		/// reader that the cache entry is keyed on. If you pass a 
		/// top-level reader, it usually will have no effect as 
		/// Lucene now caches at the segment reader level.
		/// </summary>
		void  Purge(IndexReader r);
		
		/// <summary> If non-null, FieldCacheImpl will warn whenever
		/// entries are created that are not sane according to
		/// <see cref="Lucene.Net.Util.FieldCacheSanityChecker" />.
		/// 
		/// </summary>
		System.IO.StreamWriter InfoStream { get; set; }

	}

    /**
     * Marker interface as super-interface to all parsers. It
     * is used to specify a custom parser to {@link
     * SortField#SortField(String, Parser)}.
     */
    public interface Parser
    {
    }
}
