/*
 * Item list whose items carry string state ids. Every item's click goes to the one callback passed
 * to Wake, and each item marks selection by toggling its selected icon.
 */
using System.Linq;
using SolbeVan.Fenvitia.Utilito.Utils;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSelectableRect : DropdownRect<DropdownSelectableRectItem, DropdownSelectableRectItemData>
    {
        private OnStringButtonClick _onItemClickInputCallback;

        /// <summary>
        /// Wakes the base first because the base creates the item list that GenerateItems fills.
        /// </summary>
        public void Wake(DropdownRectMonobehaviour dropdownRectMono, OnStringButtonClick onItemClickInputCallback)
        {
            Wake(dropdownRectMono);
            _onItemClickInputCallback = onItemClickInputCallback;
        }

        protected override void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                DropdownSelectableRectItem item = dropdownRectMono.DropdownRectItemPrefab.InstantiateFromPrefabAndGetComponent<DropdownSelectableRectItem>(dropdownRectMono.ItemsContainer, false, "Item");
                item.Wake(OnItemClickInput);
                items.Add(item);
            }
        }

        /// <summary>
        /// Only items with a matching state id change, and the rest keep their flag, so exclusive
        /// selection needs DeselectAllItems first.
        /// </summary>
        public void SetItemSelected(string stateId, bool selected = true)
        {
            items.Where(i => i.Data.StateId == stateId).ToList().ForEach(item => item.IsSelected = selected);
        }
        
        public void DeselectAllItems()
        {
            foreach (var item in items)
            {
                item.IsSelected = false;
            }
        }

        private void OnItemClickInput(string itemStateId)
        {
            _onItemClickInputCallback(itemStateId);
        }

        /// <summary>
        /// The first selected item in display order, or null if none is selected.
        /// </summary>
        public DropdownSelectableRectItem SelectedItem
        {
            get
            {
                return items.Where(i => i.IsSelected).FirstOrDefault();
            }
        }
    }
}
