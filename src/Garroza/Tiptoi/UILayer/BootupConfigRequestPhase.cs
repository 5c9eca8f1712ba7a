/*
 * Startup phase that asks the handler for the config on the first tick. It completes on the first
 * later tick after an outside caller has assigned a non-null Config.
 */
using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer {
public class BootupConfigRequestPhase : AppBootupPhase {
  enum State {
    RequestConfig,
    AwaitingRequestResponse
  }

  State _state;
  public Config Config { set => _config = value; }

  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.ConfigRequest;
  bool DidNotRequestConfig => _state == State.RequestConfig;
  bool ReceivedConfig => _config != null;

  Config _config;

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();
    _state = State.RequestConfig;
  }

  protected override void OnPhaseUpdate() {
    if (DidNotRequestConfig) {
      RequestConfig();
      return;
    }

    // An assigned config only counts after the request has been sent; the first tick always takes
    // the request branch.
    if (ReceivedConfig) {
      IsComplete = true;
    }
  }

  void RequestConfig() {
    RequestHandler.RequestConfig();
    _state = State.AwaitingRequestResponse;
  }
}
}
