/*
 * Runs the app's startup as an ordered series of phases, one at a time. Wake builds a child
 * GameObject holding a phase component for every AppBootupPhaseKind value and gives each phase
 * this object as its request handler. DoStart then supplies the run order, stamps each listed
 * phase with its position and starts the first one. A phase asks for outside work through the
 * Request methods, which pass straight to the sequence tools, and the results come back through
 * the On methods, which reach a phase only while it is the one executing. When the current phase
 * completes, the next one in the list starts, and after the last one the sequence-complete
 * callback fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Garroza.Tiptoi.UILayer
{
    public class AppBootupSequence : MonoBehaviour, IBootupPhaseRequestHandler
    {
        /// <summary>
        /// Must run before DoStart: it stores the tools and both callbacks, and it creates the
        /// phases that DoStart and every lookup by kind rely on.
        /// </summary>
        public void Wake(IAppBootupSequenceTools sequenceTools, Action<AppBootupPhaseKind> onPhaseCompleteCallback, Action sequenceCompleteCallback)
        {
            _sequenceTools = sequenceTools;
            _sequenceCompleteCallback = sequenceCompleteCallback;
            _onPhaseCompleteCallback = onPhaseCompleteCallback;
            ConstructPhases();
        }

        private void ConstructPhases()
        {
            _phases = new List<AppBootupPhase>();

            // Every enum value gets its own child object named after the kind, whether or not a
            // sequence later lists it; a kind with no case below gets no phase and is only logged.
            foreach (AppBootupPhaseKind phaseKind in Enum.GetValues(typeof(AppBootupPhaseKind)))
            {
                GameObject phaseGameObject = new GameObject($"{phaseKind}Phase");
                phaseGameObject.transform.SetParent(transform);
                AppBootupPhase phase;
                
                switch (phaseKind)
                {
                    case AppBootupPhaseKind.LanguageInit:
                        phase = phaseGameObject.AddComponent<BootupLanguageInitPhase>();
                        break;
                    case AppBootupPhaseKind.ConfigRequest:
                        phase = phaseGameObject.AddComponent<BootupConfigRequestPhase>();
                        break;
                    case AppBootupPhaseKind.ManagerUpdate:
                        phase = phaseGameObject.AddComponent<BootupManagerUpdatePhase>();
                        break;
                    case AppBootupPhaseKind.CatalogRequest:
                        phase = phaseGameObject.AddComponent<BootupCatalogRequestPhase>();
                        break;
                    case AppBootupPhaseKind.PictureLoading:
                        phase = phaseGameObject.AddComponent<BootupPictureLoadingPhase>();
                        break;
                    case AppBootupPhaseKind.UserLogin:
                        phase = phaseGameObject.AddComponent<BootupUserLoginPhase>();
                        break;
                    case AppBootupPhaseKind.PenUpdate:
                        phase = phaseGameObject.AddComponent<BootupPenUpdatePhase>();
                        break;
                    case AppBootupPhaseKind.Tracking:
                        phase = phaseGameObject.AddComponent<BootupTrackingPhase>();
                        break;
                    default:
                        phase = null;
                        break;
                }

                // UnityEngine.Object's bool conversion is false for a null component, so kinds
                // that fell to the default case skip Wake and are never added to _phases.
                if (phase)
                {
                    _phases.Add(phase);
                    phase.Wake(this);
                }
                else
                {
                    Debug.LogError($"Could not create phase for phaseKind={phaseKind}");
                }
            }
        }

        /// <summary>
        /// The list is kept by reference, not copied, so OnSequenceComplete empties the caller's
        /// list at the end. Indexes are assigned before the queue runs because NextPhase reads
        /// SequenceIndex to find each successor.
        /// </summary>
        public void DoStart(List<AppBootupPhaseKind> sequence)
        {
            LogInfoMsg("Started sequence...");

            _sequence = sequence;
            AssignSequenceIndexesToPhases();
            UpdateQueue();
        }

        private void AssignSequenceIndexesToPhases()
        {
            // A phase's SequenceIndex is its position in this list; in an eight-kind list the
            // fifth kind gets 4. If a kind appears twice, the later position overwrites the
            // earlier one. The sibling index mirrors the run order in the hierarchy.
            for (int i = 0; i < _sequence.Count; i++)
            {
                AppBootupPhase phase = GetPhaseByKind(_sequence[i]);
                phase.SequenceIndex = i;
                phase.transform.SetSiblingIndex(i);
            }
        }

        private void UpdateQueue()
        {
            if (!IsExecutingPhase)
            {
                ExecuteNextPhase();
            }
        }
        
        private void ExecuteNextPhase()
        {
            // Only one phase runs at a time, so a call made while a phase is executing does
            // nothing; the next phase then starts from OnCurrentPhaseComplete.
            if (IsExecutingPhase)
            {
                return;
            }

            AppBootupPhase nextPhase = NextPhase;

            // A null NextPhase means the previous phase held the last position, so the sequence
            // ends here.
            if (nextPhase)
            {
                ExecutePhase(nextPhase);
            }
            else
            {
                OnSequenceComplete();
            }
        }

        private void ExecutePhase(AppBootupPhase phase)
        {
            LogInfoMsg($"Executing {phase.Kind}-Phase...");
            // _currentPhase is set before the phase starts so that a phase finishing synchronously
            // inside ExecutePhase already finds itself current in OnCurrentPhaseComplete.
            _currentPhase = phase;
            _currentPhase.ExecutePhase();
        }

        /// <summary>
        /// A phase must be executing, because this reads _currentPhase. The per-phase callback runs
        /// before _sequence can be cleared, so the listener still sees the full SequenceCount for
        /// the last phase. Clearing _currentPhase before ExecuteNextPhase lets that method's guard
        /// pass.
        /// </summary>
        public void OnCurrentPhaseComplete()
        {
            LogSuccessMsg($"{_currentPhase.Kind}-Phase complete!");
            _onPhaseCompleteCallback(_currentPhase.Kind);
            _previousPhase = _currentPhase;
            _currentPhase = null;
            ExecuteNextPhase();
        }

        /// <summary>
        /// After the list is cleared, SequenceCount reads 0 from here on; the completion callback
        /// runs after the clear.
        /// </summary>
        private void OnSequenceComplete()
        {
            LogSuccessMsg("Sequence complete!");
            _sequence.Clear();
            _sequenceCompleteCallback();
        }

        public void RequestConfig()
        {
            _sequenceTools.RequestConfig();
        }
        
        public void RequestCatalog()
        {
            _sequenceTools.RequestCatalog();
        }
        
        public void RequestIndexing(Catalog catalog)
        {
            _sequenceTools.RequestIndexing(catalog);
        }
        
        public void RequestPreviewImagePreload()
        {
            _sequenceTools.RequestPreviewImagePreload();
        }

        /// <summary>
        /// Each result is matched to the phase of its kind by lookup. The cast holds because
        /// ConstructPhases built that kind's phase from the matching component type. A result that
        /// arrives while another phase is executing, or after this phase has completed, is dropped.
        /// </summary>
        public void OnConfigReceived(Config config)
        {
            BootupConfigRequestPhase configRequestPhase = (BootupConfigRequestPhase)GetPhaseByKind(AppBootupPhaseKind.ConfigRequest);
            
            if (_currentPhase == configRequestPhase && !configRequestPhase.IsComplete)
            {
                configRequestPhase.Config = config;
            }
        }

        public void OnCatalogReceived(Catalog catalog)
        {
            BootupCatalogRequestPhase catalogRequestPhase = (BootupCatalogRequestPhase)GetPhaseByKind(AppBootupPhaseKind.CatalogRequest);
            
            if (_currentPhase == catalogRequestPhase && !catalogRequestPhase.IsComplete)
            {
                catalogRequestPhase.Catalog = catalog;
            }
        }

        public void OnIndexCatalogProgress(float progress)
        {
            // doesn't matter ATM
        }

        public void OnIndexCatalogComplete()
        {
            BootupCatalogRequestPhase catalogRequestPhase = (BootupCatalogRequestPhase)GetPhaseByKind(AppBootupPhaseKind.CatalogRequest);
            
            if (_currentPhase == catalogRequestPhase && !catalogRequestPhase.IsComplete)
            {
                catalogRequestPhase.IndexingIsComplete = true;
            }
        }

        /// <summary>
        /// Progress goes to a static member of the picture-loading phase type, not to the instance,
        /// and only while that phase is current and unfinished.
        /// </summary>
        public void OnPreloadPreviewImagesProgress(float progress)
        {
            BootupPictureLoadingPhase pictureLoadingPhase = (BootupPictureLoadingPhase)GetPhaseByKind(AppBootupPhaseKind.PictureLoading);
            
            if (_currentPhase == pictureLoadingPhase && !pictureLoadingPhase.IsComplete)
            {
                BootupPictureLoadingPhase.OnPreloadProgress(progress);
            }
        }

        public void OnPreloadPreviewImagesComplete()
        {
            BootupPictureLoadingPhase pictureLoadingPhase = (BootupPictureLoadingPhase)GetPhaseByKind(AppBootupPhaseKind.PictureLoading);
            
            if (_currentPhase == pictureLoadingPhase && !pictureLoadingPhase.IsComplete)
            {
                pictureLoadingPhase.OnPreloadComplete();
            }
        }

        public void OnPenStartupComplete()
        {
            BootupPenUpdatePhase updatePhase = (BootupPenUpdatePhase)GetPhaseByKind(AppBootupPhaseKind.PenUpdate);
            
            if (_currentPhase == updatePhase && !updatePhase.IsComplete)
            {
                updatePhase.OnPenStartupComplete();
            }
        }

        /// <summary>
        /// Like the other result handlers, this has an effect only while the login phase is the
        /// executing, unfinished phase.
        /// </summary>
        public void OnLoginFailed()
        {
            BootupUserLoginPhase updatePhase = (BootupUserLoginPhase)GetPhaseByKind(AppBootupPhaseKind.UserLogin);
            
            if (_currentPhase == updatePhase && !updatePhase.IsComplete)
            {
                updatePhase.CompleteByFailedLogin();
            }
        }

        /// <summary>
        /// Returns null when no phase of that kind exists, such as a kind that hit the default case
        /// in ConstructPhases.
        /// </summary>
        public AppBootupPhase GetPhaseByKind(AppBootupPhaseKind kind)
        {
            return _phases.FirstOrDefault(p => p.Kind == kind);
        }

        private static void LogInfoMsg(string msg)
        {
            // The color and bold tags are Unity rich text, which the console renders.
            Debug.Log($"<color={DEFAULT_COLOR_HEX}><b>[App Bootup]</b> - {msg}</color>");
        }

        private static void LogSuccessMsg(string msg)
        {
            Debug.Log($"<color={DEFAULT_COLOR_HEX}><b>[App Bootup]</b> - </color><color={SUCCESS_COLOR_HEX}>{msg}</color>");
        }

        /// <summary>
        /// After the sequence completes this is 0, because OnSequenceComplete clears the list.
        /// </summary>
        public int SequenceCount => _sequence.Count;
        
        public bool IsExecutingPhase => _currentPhase != null;
        
        /// <summary>
        /// Valid only while IsExecutingPhase is true; otherwise _currentPhase is null.
        /// </summary>
        public AppBootupPhaseKind ExecutingPhaseKind => _currentPhase.Kind;
        
        /// <summary>
        /// The first step needs a non-empty _sequence. With no previous phase this returns the
        /// phase at position 0. After the phase with SequenceIndex 2 in an eight-kind list it
        /// returns the phase at 3. After index 7, the check 7+1 &gt;= 8 gives null and ends the
        /// sequence.
        /// </summary>
        private AppBootupPhase NextPhase
        {
            get
            {
                if (_previousPhase == null)
                {
                    return GetPhaseByKind(_sequence[0]);
                }

                if (_previousPhase.SequenceIndex + 1 >= _sequence.Count)
                {
                    return null;
                }

                return GetPhaseByKind(_sequence[_previousPhase.SequenceIndex + 1]);
            }
        }

        /// <summary>
        /// SerializeField makes Unity serialize this private field, so the running phase shows in
        /// the inspector.
        /// </summary>
        [Inline(false)]
        [SerializeField]
        private AppBootupPhase _currentPhase;
        /// <summary>
        /// Holds the last completed phase; NextPhase continues from its SequenceIndex.
        /// </summary>
        private AppBootupPhase _previousPhase;
        private IAppBootupSequenceTools _sequenceTools;
        private List<AppBootupPhaseKind> _sequence;
        private Action _sequenceCompleteCallback;
        private Action<AppBootupPhaseKind> _onPhaseCompleteCallback;
        private List<AppBootupPhase> _phases;

        private const string DEFAULT_COLOR_HEX = "#c9c4a9";
        private const string SUCCESS_COLOR_HEX = "#35a328";
    }
}
