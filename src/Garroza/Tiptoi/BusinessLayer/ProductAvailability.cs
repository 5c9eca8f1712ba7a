namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Stock status of a product, named as the server sends it.
    /// </summary>
    public enum ProductAvailability
    {
        AVAILABLE,
        FEW_AVAILABLE,
        UNAVAILABLE,
        LOCAL_ONLY,
        UNKNOWN
    }
}
