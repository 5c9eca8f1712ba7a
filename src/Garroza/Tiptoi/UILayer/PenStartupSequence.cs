/*
 * Runs an ordered list of startup phases one after another. Wake builds a child game object and
 * phase component for each PenStartupPhaseKind value, and wires each phase's delegates to private
 * methods that forward to the IPenStartupSequenceTools. DoStart stores the requested order, gives
 * each listed phase its index and executes the first. Each phase's completion updates progress,
 * notifies the owner and starts the next phase; when the list runs out, the sequence-complete
 * callback fires. Outside events reach the executing phase only when its kind matches. DoCancel
 * must precede DoReset, because a reset is refused while running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeVan.Fenvitia;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
   public class PenStartupSequence : MonoBehaviour
   {
      
      /// <summary>
      /// True from DoStart until the sequence completes or DoCancel runs; DoStart and DoReset check
      /// it.
      /// </summary>
      [SerializeField]
      [Inline(false)]
      private bool _isRunning;
      
      /// <summary>
      /// Fraction of listed phases completed, from 0 to 1, written only by UpdateProgress.
      /// </summary>
      [SerializeField]
      [Inline(false)]
      private float _currentProgress;
      
      /// <summary>
      /// Non-null while a phase executes or after a cancel, until DoReset. IsExecutingPhase and
      /// every routed callback depend on it.
      /// </summary>
      [SerializeField]
      [Inline(false)]
      private PenStartupPhase _currentPhase;
      
      /// <summary>
      /// The order of kinds for the current run. DoStart takes the caller's list by reference and
      /// DoReset clears it in place.
      /// </summary>
      [SerializeField]
      [Inline(false)]
      private List<PenStartupPhaseKind> _sequence;

      /// <summary>
      /// The last completed phase. NextPhase steps from its index, and null means start at the
      /// first listed kind.
      /// </summary>
      private PenStartupPhase _previousPhase;
      private Action _sequenceCompleteCallback;
      private Action<PenStartupPhaseKind> _onExecutePhaseCallback;
      private Action<PenStartupPhaseKind> _onPhaseCompleteCallback;
      private IPenStartupSequenceTools _sequenceTools;

      /// <summary>
      /// One phase for each enum value that has a case in ConstructPhases. Lookups search by Kind.
      /// </summary>
      private List<PenStartupPhase> _phases;

      #region Public

      public void Wake(IPenStartupSequenceTools sequenceTools, 
         Action<PenStartupPhaseKind> onExecutePhaseCallback,
         Action<PenStartupPhaseKind> onPhaseCompleteCallback,
         Action sequenceCompleteCallback)
      {
         _sequenceTools = sequenceTools;
         _sequenceCompleteCallback = sequenceCompleteCallback;
         _onExecutePhaseCallback = onExecutePhaseCallback;
         _onPhaseCompleteCallback = onPhaseCompleteCallback;

         _sequence = new List<PenStartupPhaseKind>();
         _phases = new List<PenStartupPhase>();
         
         // The lists must exist first, because ConstructPhases adds to _phases.
         ConstructPhases();
      }

      private void ConstructPhases()
      {
         // constructs game objects for each phase in the resp. phase section
         // and binds them to callbacks:
         
         var phaseKinds = (PenStartupPhaseKind[]) Enum.GetValues(typeof(PenStartupPhaseKind));
         // Enum.GetValues yields the values sorted by their underlying numbers. That order decides
         // the initial child order, not the run order.
         foreach (PenStartupPhaseKind kind in phaseKinds)
         {
            PenStartupPhase startupPhase = null;

            // The game object is created and parented before the switch. Only kinds that get a
            // component are added to _phases.
            var phaseGo = new GameObject(kind + "Phase");
            phaseGo.transform.SetParent(transform);

            switch (kind)
            {
               case PenStartupPhaseKind.CheckLanguage:

                  // Every phase is given OnCurrentPhaseComplete, which acts on _currentPhase
                  // rather than on the phase that finished.
                  startupPhase = phaseGo.AddComponent<PenCheckLanguagePhase>();
                  ((PenCheckLanguagePhase) startupPhase).Wake(
                     OnCurrentPhaseComplete,
                     CheckPenLanguageOnStartup,
                     CancelPenLanguageCheckOnStartup
                  );
                  break;
               
               case PenStartupPhaseKind.CheckFirmware:

                  startupPhase = phaseGo.AddComponent<PenCheckFirmwarePhase>();
                  ((PenCheckFirmwarePhase) startupPhase).Wake(
                     OnCurrentPhaseComplete,
                     GetFirmwareNeedsUpdate,
                     UpdateFirmware
                  );
                  break;
               
               case PenStartupPhaseKind.InstallLocalProducts:

                  startupPhase = phaseGo.AddComponent<PenInstallLocalProductsPhase>();
                  ((PenInstallLocalProductsPhase) startupPhase).Wake(
                     OnCurrentPhaseComplete,
                     InstallProducts
                  );
                  break;

               case PenStartupPhaseKind.ShowWifiPrompt:
                  
                  startupPhase = phaseGo.AddComponent<PenShowWifiPromptPhase>();
                  ((PenShowWifiPromptPhase)startupPhase).Wake(
                     OnCurrentPhaseComplete
                  );
                  break;
            }

            if (startupPhase != null)
            {
               _phases.Add(startupPhase);
            }
         }
      }
      
      public void DoStart(List<PenStartupPhaseKind> sequence)
      {
         // A second start while running is logged and rejected, leaving the current run untouched.
         if (_isRunning)
         {
            Debug.LogError("Invalid operation. Starting an already running sequence is not allowed.");
            return;
         }
         
         LogInfoMsg("Started sequence...");

         _sequence = sequence;

         // The early return above guarantees this branch sets _isRunning to true.
         if (_isRunning == false)
         {
            _isRunning = true;
         }

         // Indexes are assigned before the first phase runs, since NextPhase reads them. Every
         // listed kind needs a built phase, and the list must not be empty. A kind listed twice
         // keeps only its last index, because one phase object serves each kind.
         AssignSequenceIndexesToPhases();
         
         UpdateQueue();
      }

      public void DoCancel()
      {
         LogInfoMsg("Stopped sequence.");

         // Cleared before cancelling, so a following DoReset is accepted.
         _isRunning = false;

         if (_currentPhase != null)
         {
            // The cancelled phase stays in _currentPhase, so IsExecutingPhase remains true until
            // DoReset clears it.
            _currentPhase.CancelPhase();
         }
      }

      public void DoReset()
      {
         if (_isRunning)
         {
            Debug.LogError("Invalid operation. Resetting a running sequence is not allowed.");
            return;
         }
         
         LogInfoMsg("Resetted sequence.");

         _currentPhase = null;
         _previousPhase = null;
         // This empties the list passed to DoStart, which is the caller's own instance.
         _sequence.Clear();

         ResetPhases();
      }
      
      #endregion

      
      #region Management
      
      private void AssignSequenceIndexesToPhases()
      {
         // A sequential order of all phases within the sequence is created
         // while the method iterates through the phase game objects.

         for (int i = 0; i < _sequence.Count; i++)
         {
            // Worked case: the order [CheckFirmware, ShowWifiPrompt] gives firmware index 0 and
            // wifi index 1. Unlisted phases keep -1 from Wake or their last reset.
            var phase = GetPhaseByKind(_sequence[i]);
            phase.SequenceIndex = i;
            // Reorders the child game objects to the same order as the indexes.
            phase.transform.SetSiblingIndex(i);
         }
      }

      #endregion
      
      #region Order and Preparation
      
      private void UpdateQueue()
      {
         // Keeps a start from launching a second phase while one is current.
         if (IsExecutingPhase)
         {
            return;
         }
         
         ExecuteNextPhase();
      }

      /// <summary>
      /// Called on start and after each completion to choose between the next phase and finishing.
      /// </summary>
      private void ExecuteNextPhase()
      {
         if (IsExecutingPhase)
         {
            return;
         }
         
         if (NextPhase != null)
         {
            ExecutePhase(NextPhase);
         }
         else
         {
            OnSequenceComplete();
         }
      }

      private void ExecutePhase(PenStartupPhase phase)
      {
         var msg = "Executing " + phase.Kind + "-Phase...";
         LogInfoMsg(msg);

         // Set before the phase starts, because its begin step runs at once, and routed On methods
         // called meanwhile need _currentPhase to match.
         _currentPhase = phase;
         
         _currentPhase.ExecutePhase();
         
         // pass execution to pen controller:
         _onExecutePhaseCallback.Invoke(_currentPhase.Kind);
      }
      
      private void OnCurrentPhaseComplete()
      {
         // Runs from the finishing phase's coroutine, so _currentPhase must still be set here.
         var msg = _currentPhase.Kind + "-Phase complete!";
         LogSuccessMsg(msg);

         // Worked case: with 4 listed phases, completing index 1 gives (1 + 1) / 4 = 0.5.
         UpdateProgress(_currentPhase);
         
         PenStartupPhaseKind phaseKind = _currentPhase.Kind;

         // Moving the phase to _previousPhase and clearing _currentPhase lets ExecuteNextPhase
         // pass its guard and step from this phase.
         _previousPhase = _currentPhase;
         _currentPhase = null;
         
         // pass notice to pen controller:
         _onPhaseCompleteCallback.Invoke(phaseKind);
         
         ExecuteNextPhase();
      }

      private void OnSequenceComplete()
      {
         LogSuccessMsg("Sequence complete!");
         
         _previousPhase = null;
         // Cleared before ResetPhases and the callback, so the owner can start or reset again from
         // inside the callback.
         _isRunning = false;

         // Returns every phase, including unlisted ones, to index -1 and incomplete.
         ResetPhases();
         
         // pass notice to pen controller:
         _sequenceCompleteCallback.Invoke();
      }

      private void ResetPhases()
      {
         foreach (var phase in _phases)
         {   
            phase.ResetPhase();
         }
      }
      
      // callback for checking pen language
      private void CheckPenLanguageOnStartup()
      {
         _sequenceTools.CheckPenLanguageOnStartup();
      }
      
      // callback for canceling pen language check
      private void CancelPenLanguageCheckOnStartup()
      {
         _sequenceTools.CancelPenLanguageCheckOnStartup();
      }

      // callback for updating pen firmware
      private void UpdateFirmware()
      {
         _sequenceTools.UpdateFirmware();
      }

      // callback for installing local products
      private void InstallProducts(List<Product> products)
      {
         // Installation is always requested with InstallType.InstallOnPen.
         _sequenceTools.InstallRequestHandler.OnInstallProductsInput(products, InstallType.InstallOnPen);
      }

      // callback for checking firmware update necessity
      private bool GetFirmwareNeedsUpdate()
      {
         return _sequenceTools.GetFirmwareNeedsUpdate();
      }
      
      // MARK: Pen Controller Callbacks
      
      // callback used by pen controller to notify this class about the sequence phase completion of pen language check
      public void OnPenStartupLanguageCheckComplete()
      {
         // Only the executing language phase accepts this, so a late notice cannot complete a
         // different phase.
         if (IsExecutingPhase && ExecutingPhaseKind == PenStartupPhaseKind.CheckLanguage)
         {
            CheckLanguagePhase.OnLanguageCheckComplete();
         }
      }
      
      // callback used by pen controller to notify this class about the progress of the firmware update
      public void OnFirmwareUpdateProgress(float progress)
      {
         // Progress that arrives outside the firmware phase is dropped.
         if (IsExecutingPhase && ExecutingPhaseKind == PenStartupPhaseKind.CheckFirmware)
         {
            CheckFirmwarePhase.OnFirmwareUpdateProgress(progress);
         }
      }
      
      // callback used by pen controller to notify this class about the sequence phase completion of firmware update
      public void OnFirmwareUpdateSuccess(Firmware firmware)
      {
         // Only passes the notice on for the popup change. The firmware phase still needs
         // IsComplete set, for example through OnPenErrorHandlingCompleted.
         if (IsExecutingPhase && ExecutingPhaseKind == PenStartupPhaseKind.CheckFirmware)
         {
            CheckFirmwarePhase.OnFirmwareUpdateSuccess(firmware);
         }
      }
      
      // Called by PenController if the error-handling process is complete.
      public void OnPenErrorHandlingCompleted()
      {
         // With no executing phase there is nothing to resume or complete.
         if (!IsExecutingPhase)
         {
            return;
         }
         
         if (ExecutingPhaseKind == PenStartupPhaseKind.CheckLanguage)
         {
            // Restart language checks - instead of blindly completing the execution here. 
            CheckLanguagePhase.RestartLanguageChecks();
            return;
         }

         // Any other executing phase is marked complete, and the sequence moves on after that
         // phase's next poll.
         var exePhase = _phases.FirstOrDefault(p => p.Kind == ExecutingPhaseKind);
         if (exePhase != null)
         {
            exePhase.IsComplete = true;
         }
      }
    
      #endregion

      #region Phase Access Utilities

      private PenStartupPhase GetPhaseByKind(PenStartupPhaseKind kind)
      {
         // Returns null if no phase of that kind was built.
         return _phases.FirstOrDefault(p => p.Kind == kind);
      }

      private PenCheckLanguagePhase CheckLanguagePhase
      {
         get
         {
            // The cast holds because ConstructPhases pairs CheckLanguage with
            // PenCheckLanguagePhase.
            return (PenCheckLanguagePhase) _phases
               .FirstOrDefault(p => p.Kind == PenStartupPhaseKind.CheckLanguage);
         }
      }
      
      private PenCheckFirmwarePhase CheckFirmwarePhase
      {
         get
         {
            // The cast holds because ConstructPhases pairs CheckFirmware with
            // PenCheckFirmwarePhase.
            return (PenCheckFirmwarePhase) _phases
               .FirstOrDefault(p => p.Kind == PenStartupPhaseKind.CheckFirmware);
         }
      }

      #endregion

      #region Logging Utilities
      
      private string _defaultColorHex = "#f8d97c";
      private string _successColorHex = "#35a328";

      private void LogInfoMsg(string msg)
      {
         Debug.Log("<color=" + _defaultColorHex + "><b>[Pen Startup]</b> - " + msg + "</color>");
      }

      private void LogSuccessMsg(string msg)
      {
         // The prefix uses the default color and the message uses the success color, using the
         // rich-text color tags that Debug.Log output supports.
         Debug.Log("<color=" + _defaultColorHex + "><b>[Pen Startup]</b> - </color>" +
                   "<color=" + _successColorHex + ">" + msg + "</color>");
      }
      
      #endregion
      
      #region Progress
      
      private void UpdateProgress(PenStartupPhase completedPhase)
      {
         // The +1 counts the completed phase itself, and Mathf.Max keeps the divisor at least 1.
         // For example, the last of 4 phases (index 3) gives 4 / 4 = 1.
         _currentProgress = (completedPhase.SequenceIndex + 1f) / Mathf.Max(_sequence.Count, 1);
      }
      
      #endregion

      #region Dynamic Properties
      
      public bool IsExecutingPhase => _currentPhase != null;
      /// <summary>
      /// Throws when no phase is current, so callers check IsExecutingPhase first.
      /// </summary>
      public PenStartupPhaseKind ExecutingPhaseKind => _currentPhase.Kind;

      private PenStartupPhase NextPhase
      {
         get
         {
            if (_previousPhase == null)
            {
               // No phase has completed yet, so the first listed kind is returned. An empty list
               // throws here, because index 0 is read.
               return GetPhaseByKind(_sequence[0]);
            }

            // Worked case: previous index 3 of 4 gives 4 >= 4, so the result is null and the
            // sequence completes.
            if (_previousPhase.SequenceIndex + 1 >= _sequence.Count)
            {
               return null;
            }

            // Steps follow the indexes assigned in DoStart, so the run follows the requested
            // order, not enum order.
            return GetPhaseByKind(_sequence[_previousPhase.SequenceIndex + 1]);
         }
      }
      
      #endregion
      
   }

}
