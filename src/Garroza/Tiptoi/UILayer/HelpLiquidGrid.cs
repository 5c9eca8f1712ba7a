/*
 * Supplies the help grid's tile factory: each new tile is instantiated from the prefab under the
 * unused container, named by index, woken with the max and min sizes and stored for PoolItems.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Utilito.Utils;

namespace Garroza.Tiptoi.UILayer
{
    public class HelpLiquidGrid : LiquidGrid<HelpLiquidGridItem, HelpLiquidGridItemData>
    {
        OnButtonClick _onItemButtonClick;

        protected override void CreateItem(int itemIndex)
        {
            var item = GameObjectUtils.InstantiateFromPrefabAndGetComponent<HelpLiquidGridItem>(
                ItemPrefab, UnusedItemsContainer, false, "HelpItem" + itemIndex);
            item.Wake(new Dimensions(ItemSizeMax, ItemSizeMin));
            storedItems.Add(item);
        }
    }
}
