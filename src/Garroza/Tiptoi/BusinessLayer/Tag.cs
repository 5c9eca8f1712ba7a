namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Where a picture is shown; the server's tags are "search", "thumb" and "detail".
    /// </summary>
    public enum Tag
    {
        SEARCH,
        THUMB,
        DETAIL
    }
}
