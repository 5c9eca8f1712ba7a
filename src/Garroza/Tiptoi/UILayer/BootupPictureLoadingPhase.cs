/*
 * Startup phase that asks the handler to preload preview images. It finishes only when an outside
 * caller invokes OnPreloadComplete.
 */
namespace Garroza.Tiptoi.UILayer {
public class BootupPictureLoadingPhase : AppBootupPhase {
  public override AppBootupPhaseKind Kind => AppBootupPhaseKind.PictureLoading;

  protected override void OnPhaseBegin() {
    RequestHandler.RequestPreviewImagePreload();
  }

  public static void OnPreloadProgress(float progress) {
  }

  public void OnPreloadComplete() {
    IsComplete = true;
  }
}
}
