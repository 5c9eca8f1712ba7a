/*
 * Concrete PlayerPrefs persisters for strings, booleans, int-based enums and JSON objects. Each
 * one maps its type onto a PlayerPrefs string or int entry.
 */
using System;
using Garroza.Tiptoi.Common;

namespace TiptoiLib.Common.DataService.Persistence.PlayerPrefs
{

    public class StringPersister : PlayerPrefPersister<string>
    {
        public StringPersister(string playerPrefKey) : base(playerPrefKey)
        {
        }

        protected override string GetPlayerPrefValue(string key)
        {
            return UnityEngine.PlayerPrefs.GetString(key);
        }

        protected override void SetPlayerPrefValue(string key, string value)
        {
            UnityEngine.PlayerPrefs.SetString(key, value);
        }
    }

    public class BoolPersister : PlayerPrefPersister<bool>
    {
        public BoolPersister(string playerPrefKey) : base(playerPrefKey)
        {
        }

        protected override bool GetPlayerPrefValue(string key)
        {
            // Stored as 1 or 0; any other int found under the key reads as false.
            return UnityEngine.PlayerPrefs.GetInt(key) == 1;
        }

        protected override void SetPlayerPrefValue(string key, bool value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }

    public class EnumPersister<T> : PlayerPrefPersister<T> where T : IConvertible
    {
        public EnumPersister(string playerPrefKey) : base(playerPrefKey)
        {
        }

        protected override T GetPlayerPrefValue(string key)
        {
            // A boxing round trip stores the value as its int: a member numbered 3 is written as 3
            // and read back as that member. Both unboxing casts throw InvalidCastException unless
            // T is int, or an enum whose underlying type is int.
            return (T) (object) UnityEngine.PlayerPrefs.GetInt(key);
        }

        protected override void SetPlayerPrefValue(string key, T value)
        {
            UnityEngine.PlayerPrefs.SetInt(key, (int) (object) value);
        }
    }

    public class JsonPersister<T> : PlayerPrefPersister<T> where T : JsonSerializable<T>, new()
    {
            public JsonPersister(string playerPrefKey) : base(playerPrefKey)
        {        
        }
    
        protected override T GetPlayerPrefValue(string key)
        {
            // The same JSON format as the file-based persister, kept in a string entry. The
            // factory runs the post-serialization calculations on every read.
            return JsonSerializableFactory<T>.FromJson(UnityEngine.PlayerPrefs.GetString(key));
        }
    
        protected override void SetPlayerPrefValue(string key, T value)
        {
            UnityEngine.PlayerPrefs.SetString(key, value.ToJson());
        }
    }
    
}
