using System;

namespace Lucene.Net.Index
{
	/// <summary>The terms of a field of a document together with their frequencies.</summary>
	public interface ITermFreqVector
	{
		/// <summary>The name of the field this vector belongs to.</summary>
		System.String Field { get; }

		/// <summary>The number of distinct terms in this vector.</summary>
		int Size { get; }

		/// <summary>Returns the terms of this vector.</summary>
		System.String[] GetTerms();

		/// <summary>Returns the frequency of each term, in the order of <see cref="GetTerms" />.</summary>
		int[] GetTermFrequencies();

		/// <summary>Returns the index of the given term in this vector.</summary>
		int IndexOf(System.String term);

		/// <summary>Returns the indexes of <c>len</c> terms beginning at <c>start</c> in the given array.</summary>
		int[] IndexesOf(System.String[] terms, int start, int len);
	}
}
