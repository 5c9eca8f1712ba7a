/*
 * Base item view. DisplayData stores the data and then calls the SetAppearanceFromData hook, which
 * subclasses override to show their own data type.
 */
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownRectItem : UIElement
    {
        private RectTransform _rectTransform;
        protected DropdownRectItemData data;
        
        /// <summary>
        /// Empty by default. DropdownRect's base GenerateItems calls it once for each new item.
        /// </summary>
        public virtual void Wake()
        {
        }

        public void DisplayData(DropdownRectItemData cData)
        {
            data = cData;
            SetAppearanceFromData();
        }

        protected virtual void SetAppearanceFromData()
        {
            
        }
    }
}
