/*
 * Toggle one-button popup with no behaviour of its own, used for PopupKind.PCDownload.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class PCDownloadPopup : OneButtonTogglePopup
    {
    }
}
