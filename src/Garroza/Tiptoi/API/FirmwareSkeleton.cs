/*
 * JSON entry for one firmware file: pen generation, integer version, download URL, checksum,
 * modification time and file name.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class FirmwareSkeleton : JsonSerializable<FirmwareSkeleton>
    {
        public string penGeneration;
        public int version;
        public string url;
        public string checksum;
        public string modifiedAt;
        public string fileName;
    }
}
