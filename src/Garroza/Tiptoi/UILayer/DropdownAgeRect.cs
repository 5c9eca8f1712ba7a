/*
 * An age dropdown built the same way as the gender one. Entries come from the behaviour's prefab,
 * and each entry's click arrives as the age in decimal text. Selection markers are matched by the
 * int age.
 */
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownAgeRect : DropdownRect<DropdownAgeRectItem, DropdownAgeRectItemData>
    {
        private OnStringButtonClick _onAgeItemClickedCallback;

        public void Wake(DropdownRectMonobehaviour dropdownRectMono, OnStringButtonClick onAgeItemClickedCallback)
        {
            Wake(dropdownRectMono);
            _onAgeItemClickedCallback = onAgeItemClickedCallback;
        }

        protected override void GenerateItems(int count)
        {
            for (int j = 0; j < count; j++)
            {
                DropdownAgeRectItem item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DropdownAgeRectItem>(dropdownRectMono.DropdownRectItemPrefab, dropdownRectMono.ItemsContainer, false, "Item");
                item.Wake(OnAgeItemClicked);
                items.Add(item);
            }
        }

        /// <summary>
        /// Stops at the first entry with this age, so later entries with the same age are
        /// untouched. If no entry matches, nothing changes.
        /// </summary>
        public void SetItemSelected(int age, bool selected)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Age == age)
                {
                    items[i].SetSelected(selected);
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the marker on every entry, which gives a clean start before SetItemSelected marks
        /// one.
        /// </summary>
        public void DeselectAllItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetSelected(false);
            }
        }

        private void OnAgeItemClicked(string ageString)
        {
            _onAgeItemClickedCallback(ageString);
        }
    }
}
