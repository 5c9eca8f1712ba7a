/*
 * Persists one value under a fixed Unity PlayerPrefs key. Subclasses supply the typed get and set,
 * while presence and deletion work on the key whatever the type.
 */
using UnityEngine;

namespace TiptoiLib.Common.DataService.Persistence
{
    public abstract class PlayerPrefPersister<T> : PropertyPersister<T>
    {
        private readonly string _playerPrefKey;

        protected abstract T GetPlayerPrefValue(string key);

        protected abstract void SetPlayerPrefValue(string key, T value);

        protected PlayerPrefPersister(string playerPrefKey)
        {
            _playerPrefKey = playerPrefKey;
        }

        public override T Read()
        {
            return GetPlayerPrefValue(_playerPrefKey);
        }

        public override void Write(T value)
        {
            SetPlayerPrefValue(_playerPrefKey, value);
        }

        public override void Delete()
        {
            UnityEngine.PlayerPrefs.DeleteKey(_playerPrefKey);
        }

        public override bool HasPersistedValue
        {
            // True once any value has been written under the key, even one written by a persister
            // of another type.
            get { return UnityEngine.PlayerPrefs.HasKey(_playerPrefKey); }
        }
    }

    
}
