/*
 * Storage contract for DataServiceProperty: read, write or delete one value, and report whether
 * one exists.
 */
namespace TiptoiLib.Common.DataService.Persistence
{
    public abstract class PropertyPersister<T>
    {

        public abstract T Read();

        public abstract void Write(T value);

        public abstract void Delete();

        public abstract bool HasPersistedValue { get; }
    }
}
