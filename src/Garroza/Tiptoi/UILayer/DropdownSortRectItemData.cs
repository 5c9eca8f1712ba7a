/*
 * Immutable pair of a sorting kind and a label. The sorting kind identifies the option in clicks
 * and selection, and the label is the text shown for it.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSortRectItemData : DropdownRectItemData
    {
        private ProductSortingKind _sortingKind;
        private string _label;

        public DropdownSortRectItemData(ProductSortingKind sortingKind, string label)
        {
            _sortingKind = sortingKind;
            _label = label;
        }

        public ProductSortingKind SortingKind { get { return _sortingKind; } }
        public string Label { get { return _label; } }
    }
}
