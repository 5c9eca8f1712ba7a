/*
 * JSON description of a downloadable audio file: full and sample URLs, modification time and file
 * name.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class AudioFileSkeleton : JsonSerializable<AudioFileSkeleton>
    {
        public string url;
        public string sampleUrl;
        public string modifiedAt;
        public string fileName;
    }
}
