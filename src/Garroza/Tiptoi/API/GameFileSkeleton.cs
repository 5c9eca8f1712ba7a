/*
 * JSON entry for one game file: numeric id, download URL, version string, modification time and
 * file name.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class GameFileSkeleton : JsonSerializable<GameFileSkeleton>
    {
        public int id;
        public string url;
        public string version;
        public string modifiedAt;
        public string fileName;
    }
}
