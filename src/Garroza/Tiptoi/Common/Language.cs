namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// Content language. The member names are wire strings: they are parsed from the pen log,
    /// GME headers and the language info files, and written back with ToString().
    /// </summary>
    public enum Language
    {
        UNINITIALIZED = 0,
        GERMAN,
        FRENCH,
        DUTCH,
        ITALIAN,
        RUSSIA,
        ENGLISH
    }
}
