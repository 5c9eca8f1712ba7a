namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Country of a product price: price, priceAT and priceCH.
    /// </summary>
    public enum PriceLocale
    {
        GERMANY,
        AUSTRIA,
        SWITZERLAND
    }
}
