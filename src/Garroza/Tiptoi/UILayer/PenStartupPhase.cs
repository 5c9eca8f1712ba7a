/*
 * Base component for one startup phase. ExecutePhase starts a coroutine that calls OnPhaseBegin
 * and then polls every 0.1 seconds until IsComplete is set, by the subclass or from outside. After
 * that it invokes the callback given to Wake. Wake must run first, because it stores the callback
 * and creates the wait object. Cancelling stops the coroutine, so the callback does not fire.
 * ResetPhase clears index, completion and progress for the next run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
   
   /// <summary>
   /// The base class for all pen startup input phases.
   /// <para/>
   /// This class represents a single isolated phase of the pen startup process
   /// and manages its execution as well as completion.
   /// </summary>
   public abstract class PenStartupPhase : MonoBehaviour
   {
      /// <summary>
      /// Position in the current run's order, or -1 when unassigned. The sequence sets it before a
      /// run.
      /// </summary>
      [SerializeField]
      [Inline(false)]
      protected int sequenceIndex;
      
      [SerializeField]
      [Inline(false)]
      protected bool isComplete;

      /// <summary>
      /// This class only ever sets it to 0 or to 1.
      /// </summary>
      [SerializeField] 
      [Inline(false)]
      protected float progress;
      
      private Coroutine phaseRoutine;
      /// <summary>
      /// Created once in Wake and reused for every poll, so no wait object is allocated per loop.
      /// </summary>
      private WaitForSeconds phaseWaitForSeconds;

      private Action onCompleteCallback;
      
      
      // MARK: Management and Execution

      public void Wake(Action onCompleteCallback)
      {
         this.onCompleteCallback = onCompleteCallback;
         
         progress = 0;
         isComplete = false;
         SequenceIndex = -1;

         phaseWaitForSeconds = new WaitForSeconds(UpdateInterval);
      }

      public void ExecutePhase()
      {
         phaseRoutine = StartCoroutine(UpdatePhase());
      }
      
      public virtual void CancelPhase()
      {
         StopPhaseRoutine();

         // A phase cancelled after completing keeps progress at 1.
         if (!isComplete)
         {
            progress = 0;
         }
      }

      private IEnumerator UpdatePhase()
      {
         OnPhaseBegin();

         // Yields one frame even if OnPhaseBegin already completed the phase. Completion is then
         // reported only after ExecutePhase and the sequence's execute callback have returned, not
         // nested inside them.
         yield return null;
         
         while (!isComplete)
         {
            yield return phaseWaitForSeconds;
         }
         
         OnPhaseComplete();
      }
      
      protected virtual void OnPhaseBegin()
      {
      }
      
      private void OnPhaseComplete()
      {
         // The handle is cleared before notifying, so a CancelPhase during or after the callback
         // finds nothing to stop.
         StopPhaseRoutine();

         onCompleteCallback.Invoke();
      }

      public void ResetPhase()
      {
         SequenceIndex = -1;
         IsComplete = false;
         progress = 0;
      }
      
      // Helper methods
      
      private void StopPhaseRoutine()
      {
         if (phaseRoutine == null)
         {
            return;
         }
         
         StopCoroutine(phaseRoutine);
         phaseRoutine = null;
      }
      
      // MARK: Configuration

      public int SequenceIndex
      {
         get => sequenceIndex;
         set => sequenceIndex = value;
      }

      /// <summary>
      /// Write-only. Setting true also sets progress to 1, and the coroutine notices it on its next
      /// poll.
      /// </summary>
      public bool IsComplete
      {
         set
         {
            isComplete = value;
            
            if (isComplete)
            {
               progress = 1f;
            }
         }
      }
      
      /// <summary>
      /// Seconds between completion polls.
      /// </summary>
      private static float UpdateInterval => 0.1f;

      // MARK: Dynamic Properties
      
      public abstract PenStartupPhaseKind Kind { get; }
      
   }

}
