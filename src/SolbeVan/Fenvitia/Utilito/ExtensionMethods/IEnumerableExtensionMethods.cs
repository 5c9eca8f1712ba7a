using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
    public static class IEnumerableExtensionMethods
    {
        /// <summary>
        /// Any one element, each equally likely. Throws on an empty sequence.
        /// </summary>
        public static T GetRandomElement<T>(this IEnumerable<T> @this)
        {
            var elements = @this as IList<T> ?? @this.ToList();
            if (elements.Count < 1)
            {
                throw new System.InvalidOperationException("GetRandomElement() is called on an empty sequence");
            }

            // The int overload of Range excludes the maximum.
            return elements[Random.Range(0, elements.Count)];
        }
    }
}
