namespace Garroza.Tiptoi.UILayer
{
    using Garroza.Tiptoi.Common;
    using Garroza.Tiptoi.Connectivity;
    using Garroza.Tiptoi.Localization;
    using Garroza.Tiptoi.Settings;
    using UnityEngine;
    using UnityEngine.UI;
    using SolbeVan.Fenvitia.Attributo;

    //--------------------------------------------------------------------------
    public class SettingsOverlayData : ContentOverlayData
    {

    }
}
