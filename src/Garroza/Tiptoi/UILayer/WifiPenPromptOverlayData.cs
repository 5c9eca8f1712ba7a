/*
 * Overlay data choosing the wifi pen prompt's layout; without an argument the style is Default,
 * and it is fixed after construction.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class WifiPenPromptOverlayData : ContentOverlayData
    {
        public WifiPenPromptOverlayStyle Style { get; }

        public WifiPenPromptOverlayData()
        {
            Style = WifiPenPromptOverlayStyle.Default;
        }
        
        public WifiPenPromptOverlayData(WifiPenPromptOverlayStyle style)
        {
            Style = style;
        }
    }
}
