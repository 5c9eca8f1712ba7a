/*
 * Item list for sort options. A click passes the item's sorting kind, as a string, to the callback
 * given to Wake.
 */
using SolbeVan.Fenvitia.Utilito.Utils;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSortRect : DropdownRect<DropdownSortRectItem, DropdownSortRectItemData>
    {
        private OnStringButtonClick _onSortingItemClickedCallback;

        public void Wake(DropdownRectMonobehaviour dropdownRectMono, OnStringButtonClick onSortingItemClickedCallback)
        {
            Wake(dropdownRectMono);
            _onSortingItemClickedCallback = onSortingItemClickedCallback;
        }

        protected override void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                DropdownSortRectItem item = dropdownRectMono.DropdownRectItemPrefab.InstantiateFromPrefabAndGetComponent<DropdownSortRectItem>(dropdownRectMono.ItemsContainer, false, "Item");
                item.Wake(OnSortItemClicked);
                items.Add(item);
            }
        }

        /// <summary>
        /// Changes only the first item with a matching kind and leaves the others untouched, so
        /// exclusive selection needs DeselectAllItems first.
        /// </summary>
        public void SetItemSelected(ProductSortingKind kind, bool selected)
        {
            for (int i = 0; i < items.Count; i++) {
                if (items[i].SortingKind == kind) {
                    items[i].SetSelected(selected);
                    return;
                }
            }
        }
        
        public void DeselectAllItems()
        {
            for (int i = 0; i < items.Count; i++) {
                items[i].SetSelected(false);
            }
        }

        private void OnSortItemClicked(string sortingKindString)
        {
            _onSortingItemClickedCallback(sortingKindString);
        }
    }
}
