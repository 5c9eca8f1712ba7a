/*
 * JSON record for one image: URL, modification time, file name, a dimension string and a list of
 * tags.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class PictureSkeleton : JsonSerializable<PictureSkeleton>
    {
        public string url;
        public string modifiedAt;
        public string fileName;
        public string dimension;
        public List<string> tags = new List<string>();
    }
}
