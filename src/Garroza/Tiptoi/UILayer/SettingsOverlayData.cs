namespace Garroza.Tiptoi.UILayer
{
    using Garroza.Tiptoi.Common;
    using UnityEngine;
    using UnityEngine.UI;
    using SolbeVan.Fenvitia.Attributo;

    //--------------------------------------------------------------------------
    public class SettingsOverlayData : ContentOverlayData
    {

    }
}
