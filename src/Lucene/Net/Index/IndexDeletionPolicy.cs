using System;
using System.Collections.Generic;

namespace Lucene.Net.Index
{
	/// <summary>Decides which commits of an index are deleted.</summary>
	public interface IndexDeletionPolicy
	{
		/// <summary>Called once when the index is opened, with all existing commits.</summary>
		void OnInit<T>(IList<T> commits) where T : IndexCommit;

		/// <summary>Called after each new commit, with all existing commits.</summary>
		void OnCommit<T>(IList<T> commits) where T : IndexCommit;
	}
}
