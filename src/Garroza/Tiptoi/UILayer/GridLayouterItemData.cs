/*
 * Empty base type for the data that GridLayouter hands to its items.
 */
using SolbeVan.Fenvitia;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class GridLayouterItemData
    {

    }
}
