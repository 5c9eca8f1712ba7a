/*
 * Startup phase that searches for a pen once and then picks one of three outcomes. With an
 * unresolved faulty-pen error, it waits for the drive to be lost. With a pen present, it enters
 * pen startup and waits for an outside OnPenStartupComplete call. With no pen, it completes at
 * once.
 */
using Garroza.Tiptoi.PenAccess;

namespace Garroza.Tiptoi.UILayer {
public class BootupPenUpdatePhase : AppBootupPhase {
  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.PenUpdate;

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();
    PenConnection.SearchForPenOnce(OnPenSearchComplete);
  }

  void OnPenSearchComplete() {
    if (PenConnection.HasUnresolvedFaultyPenError) {
      PenConnection.OnDriveLost += ConstructionErrorWasResolved;
    }
    else if (TiptoiServices.CurrentPen.IsPresent) {
      TiptoiServices.PenController.EnterPenStartup();
    } else {
      IsComplete = true;
    }

    // Runs on all three branches, so repeated pen searching starts regardless of the outcome.
    TiptoiServices.PenController.StartSearchingForPenRepeatedly();
  }

  void ConstructionErrorWasResolved() {
    PenConnection.OnDriveLost -= ConstructionErrorWasResolved;
    OnPenStartupComplete();
  }

  public void OnPenStartupComplete() {
    IsComplete = true;
  }
}
}
