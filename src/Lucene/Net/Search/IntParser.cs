using System;

namespace Lucene.Net.Search
{
	
	/// <summary> Interface to parse ints from document fields.
	/// 
	/// </summary>
	/// <seealso cref="Lucene.Net.Search.FieldCache.GetInts(Lucene.Net.Index.IndexReader, String, Lucene.Net.Search.IntParser)">
	/// </seealso>
	public interface IntParser : Parser
	{
		/// <summary>Return an integer representation of this field's value. </summary>
		int ParseInt(System.String string_Renamed);
	}
}
