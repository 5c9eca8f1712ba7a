namespace Lucene.Net.Messages
{
	/// <summary>An exception that carries a localizable message.</summary>
	public interface INLSException
	{
		/// <summary>The message object of this exception.</summary>
		Message MessageObject { get; }
	}
}
