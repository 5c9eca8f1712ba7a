/*
 * Empty base type that lets DropdownRect and its items hold any kind of item data.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class DropdownRectItemData
    {
    }
}
