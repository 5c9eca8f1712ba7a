/*
 * Enumerates ways a product was found: catalog, search result, search bar, marketing tile.
 */
namespace TiptoiUILayer.Scripts.Runtime.Utils.Tracking
{
    public enum FoundProductMethod
    {
        Catalog,
        SearchResult,
        SearchBar,
        MarketingTile
    }
}
