/*
 * A gender dropdown. It creates entries from the item prefab under the container held by the
 * dropdown behaviour, and relays each entry's click, carrying the gender name, to the callback
 * given in Wake. It also marks or focuses entries by gender.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Utilito.Utils;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownAccountGenderRect : DropdownRect<DropdownAccountGenderRectItem, DropdownAccountGenderRectItemData>
    {
        private OnStringButtonClick _onGenderItemClickedCallback;

        public void Wake(DropdownRectMonobehaviour dropdownRectMono, OnStringButtonClick onGenderItemClickedCallback)
        {
            // Entries capture OnGenderItemClicked, which reads the field only at click time, so
            // storing the callback after the base Wake still reaches them.
            Wake(dropdownRectMono);
            _onGenderItemClickedCallback = onGenderItemClickedCallback;
        }

        protected override void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                DropdownAccountGenderRectItem item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DropdownAccountGenderRectItem>(dropdownRectMono.DropdownRectItemPrefab, dropdownRectMono.ItemsContainer, false, "Item");
                item.Wake(OnGenderItemClicked);
                items.Add(item);
            }
        }

        /// <summary>
        /// Only the first entry with this gender changes, and others keep their markers. For a
        /// single selection, call DeselectAllItems first. If no entry matches, nothing happens.
        /// </summary>
        public void SetItemSelected(AccountGender gender, bool selected)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Gender == gender)
                {
                    items[i].SetSelected(selected);
                    break;
                }
            }
        }

        /// <summary>
        /// Gives the matching entry's button focus for keyboard navigation and leaves the selected
        /// marker as it is.
        /// </summary>
        public void SetItemSelectedByKeyboard(AccountGender gender)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Gender == gender)
                {
                    items[i].SetSelectedByKeyboard();
                    break;
                }
            }
        }

        public void DeselectAllItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetSelected(false);
            }
        }

        /// <summary>
        /// Despite the parameter name, this carries the gender name sent by the entry.
        /// </summary>
        private void OnGenderItemClicked(string sortingKindString)
        {
            _onGenderItemClickedCallback(sortingKindString);
        }
    }
}
