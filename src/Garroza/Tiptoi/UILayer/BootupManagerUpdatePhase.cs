/*
 * Startup phase that starts the update division's checks and completes when their callback runs.
 */
namespace Garroza.Tiptoi.UILayer {
public class BootupManagerUpdatePhase : AppBootupPhase {
  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.ManagerUpdate;

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();
    AppController.Instance.UpdateDivision.StartUpdateChecks(OnUpdateChecksComplete);
  }

  void OnUpdateChecksComplete() {
    IsComplete = true;
  }
}
}
