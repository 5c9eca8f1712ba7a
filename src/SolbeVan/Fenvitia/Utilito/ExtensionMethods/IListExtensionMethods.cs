/*
 * Shuffles a list in place, and removes and returns the last element so that the list can be used
 * as a stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
    public static class IListExtensionMethods
    {
        /// <summary>
        /// Shared by all Shuffle calls and created on the first one.
        /// </summary>
        private static System.Random _shuffleRandom;

        public static void Shuffle<T>(this IList<T> @this)
        {
            if (_shuffleRandom == null)
            {
                _shuffleRandom = new System.Random();
            }

            int n = @this.Count;
            while (n > 1)
            {
                n--;
                // k runs from 0 to n inclusive, so an element may stay where it is. Each pass
                // fixes position n, in Fisher-Yates order; lists of 0 or 1 items are left as they
                // are.
                int k = _shuffleRandom.Next(n + 1);
                T value = @this[k];
                @this[k] = @this[n];
                @this[n] = value;
            }
        }

        public static T Pop<T>(this IList<T> @this)
        {
            // An empty list throws before any index is read.
            if(@this.Count<1)
            {
                throw new System.InvalidOperationException("Pop() is called on an empty list");
            }
            var element = @this[@this.Count - 1];
            @this.RemoveAt(@this.Count - 1);
            return element;
        }
    }
}
