/*
 * Base for types that round-trip through Unity's JsonUtility. ToJson serializes the runtime
 * object, and CalculatePostSerializationValues is a hook for derived types to rebuild fields JSON
 * does not carry.
 */
using System;
using UnityEngine;

namespace Garroza.Tiptoi.Common
{
    [Serializable]
    public abstract class JsonSerializable<T>
    {
        public static T FromJson(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public virtual void CalculatePostSerializationValues()
        {
        }
    }
}
