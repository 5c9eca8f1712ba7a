using System.IO.Compression;

namespace Garroza.Tiptoi.PenAccess
{
    public static class ZipUtil
    {
        /// <summary>
        /// Extracts the archive into targetDirectory, overwriting files of the same name.
        /// </summary>
        public static void Unzip(string zipFilePath, string targetDirectory)
        {
            ZipFile.ExtractToDirectory(zipFilePath, targetDirectory, true);
        }
    }
}
