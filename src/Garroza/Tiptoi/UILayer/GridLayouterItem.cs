/*
 * Base class for a pooled grid cell. GridLayouter calls Wake once after creating it and Feed with
 * each data item, and OnUnused when the cell is pooled or left empty. OnUnused feeds null, so
 * subclasses' UpdateDisplay must handle null data.
 */
using SolbeVan.Fenvitia;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class GridLayouterItem : UIElement
    {
        protected GridLayouterItemData data;

        #region Initialization-Deinitialization

        public virtual void Wake() { }

        #endregion // Initialization-Deinitialization

        #region DataFeeding

        public virtual void Feed(GridLayouterItemData cData)
        {
            // Stores the data before refreshing, so UpdateDisplay overrides read the new value
            // from the data field.
            data = cData;
            UpdateDisplay();
        }

        protected virtual void UpdateDisplay() { }

        #endregion DataFeeding

        #region Pooling

        public virtual void OnUnused()
        {
            Feed(null);
        }

        #endregion Pooling
    }
}
