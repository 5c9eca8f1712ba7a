/*
 * One-button popup with no behaviour of its own; PopupCover selects it for PopupKind.ConnectPen.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class ConnectPenPopup : OneButtonPopup
    {
    }
}
