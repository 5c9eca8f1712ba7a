/*
 * Starts a coroutine through a wrapper iterator that advances the given enumerator and yields each
 * of its values to Unity unchanged, stopping when MoveNext returns false.
 */
using System.Collections;
using UnityEngine;
 
namespace Garroza.Tiptoi.Common
{
   public static class CoroutineUtils
   {
       public static Coroutine StartSmoothCoroutine(this MonoBehaviour monoBehaviour, IEnumerator enumerator)
       {
           return monoBehaviour.StartCoroutine(RunSmoothIterator(enumerator));
       }
 
       public static IEnumerator RunSmoothIterator(IEnumerator enumerator)
       {
           while (true)
           {
               if (!enumerator.MoveNext())
               {
                   yield break;
               }
 
               object current = enumerator.Current;
               yield return current;
           }
       }
   }
}
