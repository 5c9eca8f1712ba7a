// Stand-in for the Lucene.Net 3.x types that the fragments in src/Lucene name and Lucene.Net 4.8
// lacks: empty shapes, so that those fragments compile.
namespace Lucene.Net.Util
{
    public interface IAttribute
    {
    }
}

namespace Lucene.Net.Analysis.Standard
{
    internal static class StandardNamespace
    {
    }
}

namespace Lucene.Net.Index
{
    public class Payload
    {
        public byte[] data;
        public int offset;
        public int length;
    }

    public abstract class IndexCommit
    {
    }

    public struct TermVectorOffsetInfo
    {
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
    }

    /// <summary>
    /// Empty here, unlike Lucene.Net 3.x, whose abstract IndexReader declares members such as
    /// MaxDoc and Document(int) for reading an index.
    /// </summary>
    public abstract class IndexReader
    {
    }

    public sealed class FieldInfo
    {
    }

    public sealed class FieldInfos
    {
    }

    public interface TermDocs
    {
    }

    public abstract class TermEnum
    {
    }
}

namespace Lucene.Net.Messages
{
    public interface Message
    {
        string Key { get; }
        object[] GetArguments();
        string GetLocalizedMessage();
    }
}

namespace Lucene.Net.Search
{
    public class StringIndex
    {
        public string[] lookup;
        public int[] order;
    }

    public abstract class CacheEntry
    {
    }
}

namespace Lucene.Net.Store
{
    public abstract class Directory
    {
    }
}

namespace Lucene.Net.Documents
{
    public abstract class AbstractField
    {
    }
}
