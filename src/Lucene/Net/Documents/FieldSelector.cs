using System;

namespace Lucene.Net.Documents
{
	/// <summary>Decides for each field of a document whether and how it is loaded.</summary>
	public interface FieldSelector
	{
		/// <summary>Returns what should be done with the field of the given name.</summary>
		FieldSelectorResult Accept(System.String fieldName);
	}
}
