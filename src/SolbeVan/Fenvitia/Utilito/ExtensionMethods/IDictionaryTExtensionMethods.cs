/*
 * Picks a random entry; Unity's integer Random.Range excludes its maximum, which gives an index
 * from 0 to Count minus 1.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
    public static class IDictionaryTExtensionMethods
    {
        public static KeyValuePair<TKey, TValue> GetRandomKeyValuePair<TKey,TValue>(this IDictionary<TKey,TValue> @this)
        {
            return @this.ElementAt(Random.Range(0, @this.Count));
        }
    }
}
