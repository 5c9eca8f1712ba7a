/*
 * A language dropdown. It creates one entry per item slot, named by index, and passes each clicked
 * language to the callback from Wake. It also marks the current language and refreshes every
 * entry's localized name.
 */
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropDownLanguageRect : DropdownRect<DropDownLanguageRectItem, DropDownLanguageRectItemData>
    {
        private OnLanguageSwitchRequest _onLanguageSwitchRequest;

        public void Wake(DropdownRectMonobehaviour dropdownRectMono, OnLanguageSwitchRequest onLanguageSwitchRequest)
        {
            Wake(dropdownRectMono);
            this._onLanguageSwitchRequest = onLanguageSwitchRequest;
        }

        /// <summary>
        /// Runs each entry's Localize, which updates its name and font from that entry's own
        /// language.
        /// </summary>
        public void Localize()
        {
            foreach (DropDownLanguageRectItem item in items)
            {
                item.Localize();
            }
        }

        protected override void GenerateItems(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Names include the index, for example "Item0" and "Item1", unlike the plain
                // "Item" used by the other dropdowns.
                DropDownLanguageRectItem item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<DropDownLanguageRectItem>(dropdownRectMono.DropdownRectItemPrefab, dropdownRectMono.ItemsContainer, false, "Item" + i);
                item.Wake(OnLanguageItemClick);
                items.Add(item);
            }
        }

        /// <summary>
        /// Writes every entry, so matching entries are marked and all others are cleared in one
        /// call. If no entry matches, all markers are off.
        /// </summary>
        public void SetItemSelected(LanguageKind languageKind)
        {
            foreach (DropDownLanguageRectItem item in items)
            {
                item.IsSelected = (item.LanguageKind == languageKind);
            }
        }

        private void OnLanguageItemClick(LanguageKind languageKind)
        {
            _onLanguageSwitchRequest(languageKind);
        }
    }
}
