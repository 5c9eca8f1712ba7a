/*
 * Keeps one value of T in memory, backed by a PropertyPersister. The constructor loads the stored
 * value once if there is one, and every change updates memory first, then storage.
 */
using Garroza.Tiptoi.Common;
using TiptoiLib.Common.DataService.Persistence;


namespace TiptoiLib.Common.DataService
{
    public class DataServiceProperty<T>
    {
        private Optional<T> _value;

        private readonly PropertyPersister<T> _persister;

        /// <summary>
        /// Storage is read only here, so later changes made to it from elsewhere are not picked up.
        /// </summary>
        public DataServiceProperty(PropertyPersister<T> persister)
        {
            _persister = persister;
            
            if (_persister.HasPersistedValue)
            {
                _value = Optional<T>.Of(_persister.Read());
            }
            else
            {
                _value = Optional<T>.Empty();
            }
        }

        public T Get()
        {
            return _value.Get();
        }

        public Optional<T> GetOptional()
        {
            return _value;
        }

        private void Set(T value)
        {
            _value = Optional<T>.Of(value);
        }

        public void SetAndSave(T value)
        {
            // The value is updated before the write, so a failing write leaves the new value in
            // memory but not in storage.
            Set(value);
            _persister.Write(value);
        }

        public void SetEmptyAndDelete()
        {
            _value = Optional<T>.Empty();
            _persister.Delete();
        }

        public void Save()
        {
            _persister.Write(_value.Get());
        }

        public void SaveIfPresent()
        {
            // This guard keeps Save from calling Get on an empty value.
            if (_value.IsPresent)
            {
                Save();
            }
        }

        public bool HasValue
        {
            get { return _value.IsPresent; }
        }
    }
}
