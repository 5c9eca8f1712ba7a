namespace Lucene.Net.Analysis.Tokenattributes
{
using System;
using Lucene.Net.Util;
using Lucene.Net.Support;
/// <summary>This attribute can be used to pass different flags down the tokenizer chain,
/// eg from one TokenFilter to another one.
/// </summary>
public interface IFlagsAttribute : IAttribute
{
	/// <summary>EXPERIMENTAL:  While we think this is here to stay, we may want to change it to be a long.
	/// 
	/// <p/>
	/// Get the bitset for any bits that have been set.  This is completely distinct from <see cref="ITypeAttribute.Type()" />, although they do share similar purposes.
	/// The flags can be used to encode information about the token for use by other <see cref="Lucene.Net.Analysis.TokenFilter" />s.
	/// 
	/// 
	/// </summary>
	/// <returns> The bits
	/// </returns>
	int Flags { get; set; }
}
}
