using SolbeVan.Fenvitia;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Empty base for grid data; subclasses carry the fields that items display.
    /// </summary>
    public class GridLayouterItemData
    {

    }
}
