/*
 * Base class for one step of app startup. A driver first calls Wake to attach the request handler
 * and clear IsComplete, then calls ExecutePhase. ExecutePhase starts a coroutine that runs
 * OnPhaseBegin and then calls OnPhaseUpdate every 0.1 seconds until a subclass sets IsComplete.
 * OnPhaseComplete then reports back through the handler's OnCurrentPhaseComplete.
 */
using System.Collections;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
public abstract class AppBootupPhase : MonoBehaviour {
  public abstract AppBootupPhaseKind Kind { get; }
  public int SequenceIndex { get; set; }
  public bool IsComplete { get; protected set; }
  protected IBootupPhaseRequestHandler RequestHandler { get; private set; }
  Coroutine _phaseRoutine;
  WaitForSeconds _phaseWaitForSeconds;
  static float UpdateInterval => 0.1f;

  public void Wake(IBootupPhaseRequestHandler requestHandler) {
    RequestHandler = requestHandler;
    IsComplete = false;
    _phaseWaitForSeconds = new WaitForSeconds(UpdateInterval);
  }

  public void ExecutePhase() {
    _phaseRoutine = StartCoroutine(UpdatePhase());
  }

  /// <summary>
  /// If OnPhaseBegin sets IsComplete synchronously, the loop is skipped and OnPhaseComplete runs
  /// inside the StartCoroutine call, before _phaseRoutine is assigned. Otherwise OnPhaseUpdate
  /// still runs once after a wait, even if IsComplete was set by a callback during that wait.
  /// </summary>
  IEnumerator UpdatePhase() {
    OnPhaseBegin();
    while (!IsComplete) {
      yield return _phaseWaitForSeconds;
      OnPhaseUpdate();
    }
    OnPhaseComplete();
  }

  protected virtual void OnPhaseBegin() { }
  protected virtual void OnPhaseUpdate() { }
  protected virtual void OnPhaseComplete() {
    StopPhaseRoutine();
    RequestHandler.OnCurrentPhaseComplete();
  }

  void StopPhaseRoutine() {
    if (_phaseRoutine == null)
      return;

    StopCoroutine(_phaseRoutine);
    _phaseRoutine = null;
  }
}
}
