/*
 * Offers product sorting kinds as the states of a StateDropdown, using each kind's enum name as
 * its state id. The items shown come from the _sortingsToDisplay flag mask, each with a localized
 * label, and a user selection is parsed back into a ProductSortingKind and passed to the callback
 * given to Wake. Localize rebuilds the items so that their labels follow the current language.
 */
using SolbeVan.Fenvitia.Attributo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class SortDropdown : DirectoryDropdown
    {
        [EnumFlags]
        [SerializeField]
        public ProductSortingKind _sortingsToDisplay;

        [Inline]
        [SerializeField]
        private ProductSortingKind _defaultSorting;

        private Action<ProductSortingKind> _onSortingSelectedCallback;

        /// <summary>
        /// The callback is stored before base.Wake, which already applies the default state; that
        /// call does not invoke the callback, because it is not marked as user input.
        /// </summary>
        public void Wake(Action<ProductSortingKind> onSortingSelectedCallback)
        {
            _onSortingSelectedCallback = onSortingSelectedCallback;
            base.Wake(OnItemSelectedInput);
        }

        public override void Localize()
        {
            dropdownTypeTextMesh.Text = LocalizationManager.Instance.Get("dropdown_sort_label");
            // The items are rebuilt, not just relabelled, so the selected item's label text is
            // refreshed too.
            UpdateItemDatas();
            UpdateLayout();
        }

        protected override void GenerateItemDatas(out List<DropdownSelectableRectItemData> itemDatas)
        {
            itemDatas = new List<DropdownSelectableRectItemData>();
            List<ProductSortingKind> kinds = DisplayedSortingKinds;

            foreach (ProductSortingKind kind in kinds)
            {
                itemDatas.Add(new DropdownSelectableRectItemData(SortingKindToStateId(kind), GetSortingKindLabel(kind)));
            }
        }

        private string GetSortingKindLabel(ProductSortingKind kind)
        {
            switch (kind)
            {
                case ProductSortingKind.Newest:
                    return LocalizationManager.Instance.Get("dropdown_sort_item_text_newest");
                case ProductSortingKind.Alphabetical:
                    return LocalizationManager.Instance.Get("dropdown_sort_item_text_alphabetical");
                // Kinds without a label key here appear with an empty label.
                default:
                    return "";
            }
        }

        private void OnItemSelectedInput(string stateId)
        {
            _onSortingSelectedCallback(StateIdToSortingKind(stateId));
        }

        public override void SetStateToDefault()
        {
            SetActiveState(_defaultSorting.ToString(), setByUserInput: false);
        }

        /// <summary>
        /// State ids are enum names, the same form SetStateToDefault uses, so the default matches
        /// its item.
        /// </summary>
        private string SortingKindToStateId(ProductSortingKind kind)
        {
            return kind.ToString();
        }

        private ProductSortingKind StateIdToSortingKind(string state)
        {
            if (Enum.TryParse(state, out ProductSortingKind kind))
            {
                return kind;
            }
            // A null or unparsable state id falls back to Alphabetical.
            return ProductSortingKind.Alphabetical;
        }

        #region Getters & Setters

        private List<ProductSortingKind> DisplayedSortingKinds
        {
            get
            {
                List<ProductSortingKind> kinds = new List<ProductSortingKind>();
                ProductSortingKind[] allKinds = (ProductSortingKind[])Enum.GetValues(typeof(ProductSortingKind));

                for (int i = 0; i < allKinds.Length; i++)
                {
                    // Bit i of the mask selects the kind whose numeric value is i: a mask value of
                    // 2 sets only bit 1, so only the kind with value 1 is listed. Bits beyond the
                    // number of enum values are never tested.
                    int kindAsNumber = 1 << i;
                    if (((int)_sortingsToDisplay & kindAsNumber) != 0)
                    {
                        kinds.Add((ProductSortingKind)i);
                    }
                }

                return kinds;
            }
        }

        public ProductSortingKind SelectedSorting
        {
            get => StateIdToSortingKind(selectedStateId);
        }

        #endregion
    }
}
