/*
 * Grid mono for the pen screen that also holds the injected DeleteRecordingsItem, read by
 * PenInstalledProductGridLayouter.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class PenInstalledProductGridLayouterMono : GridLayouterMono
    {
        [InjectedComponent]
        [SerializeField]
        private DeleteRecordingsItem _deleteRecoringsItem;

        #region Properties
        public DeleteRecordingsItem DeleteRecordingsItem { get { return _deleteRecoringsItem; } }
        #endregion
    }
}
