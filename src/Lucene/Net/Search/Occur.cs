namespace Lucene.Net.Search
{
	/// <summary> Specifies how clauses are to occur in matching documents.</summary>
	public enum Occur
	{
		
		/// <summary>Use this operator for clauses that <i>must</i> appear in the matching documents. </summary>
		MUST, 

        /// <summary>Use this operator for clauses that <i>should</i> appear in the 
        /// matching documents. For a BooleanQuery with no <c>MUST</c> 
        /// clauses one or more <c>SHOULD</c> clauses must match a document 
        /// for the BooleanQuery to match.
        /// </summary>
        /// <seealso cref="BooleanClause.SetMinimumNumberShouldMatch">
        /// </seealso>
        /// 
        SHOULD, 
		
		/// <summary>Use this operator for clauses that <i>must not</i> appear in the matching documents.
		/// Note that it is not possible to search for queries that only consist
		/// of a <c>MUST_NOT</c> clause.
		/// </summary>
		MUST_NOT
	}
}
