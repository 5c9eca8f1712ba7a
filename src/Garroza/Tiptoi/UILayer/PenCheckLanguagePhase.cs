/*
 * Startup phase that hands the pen language check to an outside delegate, then waits until
 * OnLanguageCheckComplete marks it done. Cancelling informs the outside through a second delegate.
 * RestartLanguageChecks runs the check again while the phase stays open.
 */
using System;


namespace Garroza.Tiptoi.UILayer
{
   
    public class PenCheckLanguagePhase : PenStartupPhase
    {
        
        private Action _performStartupLanguageCheck;
        private Action _notifyAboutCancellation;
        
        
        // MARK: Management and Execution
        
        public void Wake(Action onCompleteCallback, Action notifyAppLanguageDivision, Action notifyAboutCancellation)
        {
            Wake(onCompleteCallback);
            
            // The parameter named notifyAppLanguageDivision is stored and used as the check to
            // perform.
            _performStartupLanguageCheck = notifyAppLanguageDivision;
            _notifyAboutCancellation = notifyAboutCancellation;
        }

        protected override void OnPhaseBegin()
        {
            base.OnPhaseBegin();

            _performStartupLanguageCheck.Invoke();
        }

        public override void CancelPhase()
        {
            // The coroutine is stopped first, so the completion callback can no longer fire after
            // cancellation.
            base.CancelPhase();
            
            _notifyAboutCancellation.Invoke();
        }
        
        public void RestartLanguageChecks()
        {
            _performStartupLanguageCheck.Invoke();
        }

        public void OnLanguageCheckComplete()
        {
            IsComplete = true;
        }
        
        
        // MARK: Dynamic Properties
        
        public override PenStartupPhaseKind Kind => PenStartupPhaseKind.CheckLanguage;
        
    }
    
}
