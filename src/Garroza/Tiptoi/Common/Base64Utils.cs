/*
 * Appends '=' until the length is a multiple of four, e.g. length 6 gets two, length 8 none.
 */
namespace Garroza.Tiptoi.Common
{
    public static class Base64Utils
    {
        public static string EnsurePadding(string input)
        {
            return input.PadRight(input.Length + (4 - input.Length % 4) % 4, '=');
        }
    }
}
