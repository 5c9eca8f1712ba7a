/*
 * Overlay for a web view; its close button hides through WebViewController, and it has no texts to
 * localize.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class WebViewOverlayData : ContentOverlayData
    {
        
    }

    public class WebViewOverlay : ContentOverlay
    {
        protected override void OnCloseButtonClick()
        {
            WebViewController.Hide();
        }

        public override void Localize()
        {
            
        }

        public override ContentOverlayKind OverlayKind => ContentOverlayKind.WebView;
    }
}
