using System;

namespace Lucene.Net.Search
{
	
	/// <summary> Interface to parse long from document fields.
	/// 
	/// </summary>
	/// <seealso cref="Lucene.Net.Search.FieldCache.GetLongs(Lucene.Net.Index.IndexReader, String, Lucene.Net.Search.LongParser)">
	/// </seealso>
	public interface LongParser : Parser
	{
		/// <summary>Return an long representation of this field's value. </summary>
		long ParseLong(System.String string_Renamed);
	}
}
