namespace Garroza.Tiptoi
{
    /// <summary>
    /// Operating system a config is asked for; its name is a URL path segment. Declared outside
    /// Common so it does not clash with System.OperatingSystem.
    /// </summary>
    public enum OperatingSystem
    {
        WIN,
        MAC
    }
}
