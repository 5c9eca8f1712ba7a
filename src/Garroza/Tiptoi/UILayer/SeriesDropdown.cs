/*
 * Series filter dropdown. Its entries are an all-series entry followed by every audio series from
 * the catalog, and each series name is used unchanged as its state id. Selections come from the
 * base as state ids and go straight to the callback given to Wake, so choosing the all-series
 * entry reports AllSeriesToken itself.
 */
using System.Collections.Generic;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;


namespace Garroza.Tiptoi.UILayer
{
    public class SeriesDropdown : DirectoryDropdown
    {
        /// <summary>
        /// Static and assigned in Wake, so one value is shared by every instance and stays unset
        /// until some instance has woken.
        /// </summary>
        public static string AllSeriesToken { get; set; }

        private OnStringButtonClick _onSeriesSelectedCallback;

        public override void Wake(OnStringButtonClick onSeriesSelectedCallback)
        {
            AllSeriesToken = "~all";
            _onSeriesSelectedCallback = onSeriesSelectedCallback;
            base.Wake(OnItemSelectedInput);
        }

        public override void Localize()
        {
            dropdownTypeTextMesh.Text = LocalizationManager.Instance.Get("dropdown_series_label");
            UpdateItemDatas();
            UpdateLayout();
        }
        
        protected override void GenerateItemDatas(out List<DropdownSelectableRectItemData> itemDatas)
        {
            itemDatas = new List<DropdownSelectableRectItemData>();
            // Read from the catalog on every call, so the entries follow the catalog's current
            // contents.
            var seriesToDisplay = CatalogManager.Instance.Accessor.GetAllAudioSeries();
            
            // The all-series entry is always added first, before any catalog series.
            itemDatas.Add(new DropdownSelectableRectItemData(SeriesToStateId(AllSeriesToken), GetItemLabelTextForSeries(AllSeriesToken)));

            for (var i = 0; i < seriesToDisplay.Count; i++) {
                itemDatas.Add(new DropdownSelectableRectItemData(SeriesToStateId(seriesToDisplay [i]), GetItemLabelTextForSeries(seriesToDisplay [i])));
            }
        }

        private void OnItemSelectedInput(string stateId)
        {
            _onSeriesSelectedCallback(StateIdToSeries(stateId));
        }

        public override void SetStateToDefault()
        {
            // Resets to the all-series entry, marked as not coming from user input.
            SetActiveState(AllSeriesToken, false);
        }

        private string GetItemLabelTextForSeries(string series)
        {
            // A catalog series whose name equals the token would also get the localized all-series
            // label.
            if (series == AllSeriesToken) {
                return LocalizationManager.Instance.Get("dropdown_series_item_text_all");
            }
            return series;
        }

        /// <summary>
        /// Identity mapping: a series named X has the state id X, and StateIdToSeries maps it
        /// straight back.
        /// </summary>
        private string SeriesToStateId(string series)
        {
            return series;
        }

        private string StateIdToSeries(string stateId)
        {
            return stateId;
        }

        public string SelectedSeries
        {
            get
            {
                return StateIdToSeries(selectedStateId);
            }
        }
    }
}
