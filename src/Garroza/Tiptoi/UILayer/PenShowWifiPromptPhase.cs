/*
 * Startup phase that may request the wifi pen prompt overlay and always completes inside its begin
 * step. It does nothing when the app is not in the Normal state and the welcome flow is neither
 * completed nor at the wifi prompt. Otherwise it requests the overlay only for a present,
 * wifi-capable pen while the stored flag still allows it.
 */
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class PenShowWifiPromptPhase : PenStartupPhase
    {
        protected override void OnPhaseBegin()
        {
            base.OnPhaseBegin();

            bool ShouldShowWifiPenPromptOverlay()
            {
                // IsPresent is checked first, so Get() is only reached for a present pen.
                bool penSupportsWifi = TiptoiServices.CurrentPen.IsPresent && TiptoiServices.CurrentPen.Get().SupportsWifi;
                bool showPrompt = PersistenceManager.Instance.ShowWifiPenPromptOverlay;

                return penSupportsWifi && showPrompt;
            }

            // Worked case: Bootup with welcome Completed or WifiPenPrompt still proceeds to the
            // prompt check. Bootup with any other welcome state completes without a prompt.
            bool inWifiPromptState = AppController.Instance.NavigationDivision.CurrentWelcomeState ==
                                     AppControllerNavigationDivision.WelcomeState.WifiPenPrompt;
            
            bool inCompletedOrWifiPromptState = AppController.Instance.NavigationDivision.CurrentWelcomeState ==
                                                AppControllerNavigationDivision.WelcomeState.Completed ||
                                                inWifiPromptState;

            // 1. Not in normal state or wifi prompt state or welcome complete state
            if (AppController.Instance.CurrentState != AppState.Normal && !inCompletedOrWifiPromptState)
            {
                IsComplete = true;
                return;
            }

            // 2. Must show wifi prompt
            if (ShouldShowWifiPenPromptOverlay())
            {
                // The flag is cleared before the request, so later runs skip the prompt until the
                // flag is set true again.
                PersistenceManager.Instance.ShowWifiPenPromptOverlay = false;
                MainUI.Instance.RequestShowOverlay(ContentOverlayKind.WifiPenPrompt, new WifiPenPromptOverlayData());
            }

            // 3. Wifi prompt is complete as the overlay is asynchronous
            IsComplete = true;
        }

        public override PenStartupPhaseKind Kind => PenStartupPhaseKind.ShowWifiPrompt;
    }
}
