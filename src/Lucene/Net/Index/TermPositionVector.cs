using System;

namespace Lucene.Net.Index
{
	/// <summary>A term vector that also holds the positions and offsets of its terms.</summary>
	public interface TermPositionVector : ITermFreqVector
	{
		/// <summary>Returns the positions of the term at the given index.</summary>
		int[] GetTermPositions(int index);

		/// <summary>Returns the offsets of the term at the given index.</summary>
		TermVectorOffsetInfo[] GetOffsets(int index);
	}
}
