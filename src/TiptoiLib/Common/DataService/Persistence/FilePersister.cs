/*
 * Persists one value at a fixed file path. Subclasses choose the format through FromFile and
 * ToFile, while presence and deletion depend only on the file existing. An empty or unparsable
 * file therefore still counts as a stored value.
 */
using System.IO;

namespace TiptoiLib.Common.DataService.Persistence
{
    public abstract class FilePersister<T> : PropertyPersister<T>
    {
        private readonly string _filePath;

        protected abstract T FromFile(string filePath);
        protected abstract void ToFile(string filePath, T value);

        protected FilePersister(string filePath)
        {
            _filePath = filePath;
        }

        public override T Read()
        {
            return FromFile(_filePath);
        }

        public override void Write(T value)
        {
            ToFile(_filePath, value);
        }

        public override void Delete()
        {
            System.IO.File.Delete(_filePath);
        }

        public override bool HasPersistedValue
        {
            get { return System.IO.File.Exists(_filePath); }
        }
    }
}
