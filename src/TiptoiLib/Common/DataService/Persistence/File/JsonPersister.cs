/*
 * Stores a JSON-serializable value as the whole text of one file, overwriting it on each write.
 * Reads parse through JsonSerializableFactory, so post-serialization values are calculated every
 * time.
 */
using Garroza.Tiptoi.Common;

namespace TiptoiLib.Common.DataService.Persistence.File
{
    public class JsonPersister<T> : FilePersister<T> where T : JsonSerializable<T>, new()
    {
        public JsonPersister(string filePath) : base(filePath)
        {
        }

        protected override T FromFile(string filePath)
        {
            return JsonSerializableFactory<T>.FromJson(System.IO.File.ReadAllText(filePath));
        }

        protected override void ToFile(string filePath, T value)
        {
            System.IO.File.WriteAllText(filePath, value.ToJson());
        }
    }
}
