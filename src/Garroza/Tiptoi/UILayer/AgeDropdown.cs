/*
 * Age filter dropdown built on DirectoryDropdown. It offers an "all ages" entry followed by the
 * fixed ages 3 to 10, and each age becomes a string state id through plain integer formatting.
 * Selections come back from the base as state ids and are parsed into ints before they reach the
 * callback stored by Wake, so Wake must run before any selection.
 */
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    public class AgeDropdown : DirectoryDropdown
    {
        /// <summary>
        /// Sentinel age for the all-ages entry. Its state id is "-1", and any unparseable state id
        /// also maps back to it.
        /// </summary>
        public const int ALL_AGES_TOKEN = -1;

        private Action<int> _onAgeSelectedCallback;

        /// <summary>
        /// Keeps the int callback and gives the base a string handler that converts state ids back
        /// to ages.
        /// </summary>
        public void Wake(Action<int> onAgeSelectedCallback)
        {
            _onAgeSelectedCallback = onAgeSelectedCallback;
            base.Wake(OnItemSelectedInput);
        }

        public override void Localize()
        {
            dropdownTypeTextMesh.Text = LocalizationManager.Instance.Get("dropdown_age_label");
            UpdateItemDatas();
            UpdateLayout();
        }

        /// <summary>
        /// Ages missing from the displayed list fall back to the all-ages entry. For example, age
        /// 12 is not in the list, so the state "-1" is activated instead.
        /// </summary>
        public void SetActiveState(int age, bool setByUserInput=true)
        {
            bool ageIsPossible = (Array.IndexOf(GetAgesToDisplay(), age) >= 0);

            if(!ageIsPossible)
                age = ALL_AGES_TOKEN;

            var stateId = AgeToStateId(age);
            SetActiveState(stateId, setByUserInput);
        }

        protected override void GenerateItemDatas(out List<DropdownSelectableRectItemData> itemDatas)
        {
            itemDatas = new List<DropdownSelectableRectItemData>();
            var agesToDisplay = GetAgesToDisplay();

            // Produces nine entries in display order, with all-ages first.
            for(int i = 0; i < agesToDisplay.Length; i++){
                itemDatas.Add(new DropdownSelectableRectItemData(AgeToStateId(agesToDisplay[i]), GetItemLabelTextForAge(agesToDisplay[i])));
            }
        }
        
        private void OnItemSelectedInput(string stateId)
        {
            _onAgeSelectedCallback(StateIdToAge(stateId));
        }

        private string AgeToStateId(int age)
        {
            return age.ToString();
        }

        /// <summary>
        /// A null or non-numeric state id yields ALL_AGES_TOKEN, so SelectedAge reads -1 when
        /// nothing parsable is selected.
        /// </summary>
        private int StateIdToAge(string stateId)
        {
            int age;
            if(int.TryParse(stateId, out age))
                return age;
            return ALL_AGES_TOKEN;
        }

        public override void SetStateToDefault()
        {
            // Passes false so the reset is marked as not coming from user input.
            SetActiveState(AgeToStateId(ALL_AGES_TOKEN), false);
        }

        private int[] GetAgesToDisplay()
        {
            return new int[]{ ALL_AGES_TOKEN, 3, 4, 5, 6, 7, 8, 9, 10 };
        }

        /// <summary>
        /// The all-ages label has its own localization key; every other age is inserted as text
        /// into the localized format string.
        /// </summary>
        private string GetItemLabelTextForAge(int age)
        {
            if(age == ALL_AGES_TOKEN)
                return LocalizationManager.Instance.Get("dropdown_age_item_text_all");
            else
                return string.Format(LocalizationManager.Instance.Get("dropdown_age_item_format"), age.ToString());
        }

        public int SelectedAge
        {
            get
            {
                return StateIdToAge(selectedStateId);
            }
        }
    }
}
