/*
 * Holds one series string, which serves both as the item's label and as the value reported on
 * click.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSeriesRectItemData : DropdownRectItemData
    {
        private string _series;

        public DropdownSeriesRectItemData(string series)
        {
            _series = series;
        }

        public string Series
        {
            get
            {
                return _series;
            }
        }
    }
}
