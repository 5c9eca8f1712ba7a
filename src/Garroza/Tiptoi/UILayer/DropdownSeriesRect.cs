/*
 * Item list for series entries. A click reports the clicked item's series string to the callback
 * given to Wake, and selection is keyed by series name.
 */
using SolbeVan.Fenvitia.Utilito.Utils;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSeriesRect : DropdownRect<DropdownSeriesRectItem, DropdownSeriesRectItemData>
    {
        private OnStringButtonClick _onSeriesItemClickedCallback;

        public void Wake(DropdownRectMonobehaviour dropdownRectMono, OnStringButtonClick onSeriesItemClickedCallback)
        {
            Wake(dropdownRectMono);
            _onSeriesItemClickedCallback = onSeriesItemClickedCallback;
        }

        protected override void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                DropdownSeriesRectItem item = dropdownRectMono.DropdownRectItemPrefab.InstantiateFromPrefabAndGetComponent<DropdownSeriesRectItem>(dropdownRectMono.ItemsContainer, false, "Item");
                item.Wake(OnSortItemClicked);
                items.Add(item);
            }
        }

        public void SetItemSelected(string series, bool selected)
        {
            // Each item is set selected exactly when its series equals the argument, so all others
            // are deselected in the same pass.
            items.ForEach(i => i.SetSelected(i.Series == series));
        }
        
        public void DeselectAllItems()
        {
            items.ForEach(i => i.SetSelected(false));
        }

        private void OnSortItemClicked(string sortingKindString)
        {
            _onSeriesItemClickedCallback(sortingKindString);
        }
    }
}
