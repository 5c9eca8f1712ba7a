/*
 * Payloads handed to content screens: the base class carries nothing, and CatalogScreenData adds
 * an optional search preset.
 */
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.UILayer
{
    public class ContentScreenData
    {
        
    }

    public class CatalogScreenData : ContentScreenData
    {
        public Optional<CatalogScreen.SearchPreset> Preset { get; private set; }

        public CatalogScreenData()
        {
            Preset = Optional<CatalogScreen.SearchPreset>.Empty();
        }

        /// <summary>
        /// Private, so a filled preset comes only from FromSearchPreset; the public constructor
        /// leaves Preset empty.
        /// </summary>
        private CatalogScreenData(CatalogScreen.SearchPreset preset)
        {
            Preset = Optional<CatalogScreen.SearchPreset>.Of(preset);
        }

        public static CatalogScreenData FromSearchPreset(CatalogScreen.SearchPreset preset)
        {
            return new CatalogScreenData(preset);
        }
    }
}
