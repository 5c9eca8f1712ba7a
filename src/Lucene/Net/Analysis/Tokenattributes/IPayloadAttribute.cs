namespace Lucene.Net.Analysis.Tokenattributes
{
using System;
using Lucene.Net.Util;
using Lucene.Net.Index;
using Lucene.Net.Support;
/// <summary>The payload of a Token. See also <see cref="Lucene.Net.Index.Payload" />.
/// </summary>
public interface IPayloadAttribute : IAttribute
{
	/// <summary> Returns this Token's payload.</summary>
	Payload Payload { get; set; }
}
}
