using System;

namespace Lucene.Net.Search
{
	
	/// <summary> Interface to parse shorts from document fields.
	/// 
	/// </summary>
	/// <seealso cref="Lucene.Net.Search.FieldCache.GetShorts(Lucene.Net.Index.IndexReader, String, Lucene.Net.Search.ShortParser)">
	/// </seealso>
	public interface ShortParser : Parser
	{
		/// <summary>Return an short representation of this field's value. </summary>
		short ParseShort(System.String string_Renamed);
	}
}
