/*
 * JSON details of a manager release: version string, download URL and modification time.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class ManagerSkeleton : JsonSerializable<ManagerSkeleton>
    {
        public string version;
        public string url;
        public string modifiedAt;
    }
}
