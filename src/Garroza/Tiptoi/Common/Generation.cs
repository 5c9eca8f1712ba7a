namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// Pen hardware generation, as the server names it in a firmware's penGeneration.
    /// </summary>
    public enum Generation
    {
        REV1,
        REV2,
        REV3,
        REV4,
        REV5,
        REV6,
        REV7,
        REV8,
        REV9,
        REV10,
        REV11,
        REV12
    }
}
