/*
 * Empty base type for the data a LiquidGridItem is fed.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class LiquidGridItemData
    {
        public LiquidGridItemData() { }
    }
}
