/*
 * Startup phase that gets the catalog in two steps. It asks the handler for the catalog and waits
 * until something assigns it through the Catalog setter. It then asks the handler to index that
 * catalog and waits for an outside caller to set IndexingIsComplete. Each step is driven by the
 * base class's 0.1-second polling.
 */
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
public class BootupCatalogRequestPhase : AppBootupPhase {
  enum State {
    RequestCatalog,
    WaitForCatalog,
    WaitForIndexingComplete
  }

  [Inline(false)] [SerializeField] State _state;
  public Catalog Catalog { set => _catalog = value; }
  public bool IndexingIsComplete { get; set; }

  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.CatalogRequest;
  bool DidNotRequestCatalog => _state == State.RequestCatalog;
  bool IsWaitingForCatalog => _state == State.WaitForCatalog;
  bool IsWaitingForIndexing => _state == State.WaitForIndexingComplete;
  bool ReceivedCatalog => _catalog != null;

  Catalog _catalog;

  protected override void OnPhaseBegin() {
    base.OnPhaseBegin();
    _state = State.RequestCatalog;
  }

  /// <summary>
  /// Each tick advances at most one state. For example, tick 1 requests the catalog, a later tick
  /// sees _catalog set and requests indexing, and a tick after IndexingIsComplete becomes true
  /// finishes the phase.
  /// </summary>
  protected override void OnPhaseUpdate() {
    if (DidNotRequestCatalog) {
      RequestCatalog();
      return;
    }

    if (IsWaitingForCatalog) {
      if (ReceivedCatalog) {
        RequestIndexing();
        return;
      }
    } else if (IsWaitingForIndexing && IndexingIsComplete) {
      IsComplete = true;
    }
  }

  void RequestCatalog() {
    RequestHandler.RequestCatalog();
    _state = State.WaitForCatalog;
  }

  private void RequestIndexing() {
    RequestHandler.RequestIndexing(_catalog);
    _state = State.WaitForIndexingComplete;
  }
}
}
