/*
 * JSON app configuration: minimum manager version, manager download details, catalog modification
 * time and a list of firmware entries.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class ConfigSkeleton : JsonSerializable<ConfigSkeleton>
    {
        public string minManagerVersion;
        public ManagerSkeleton manager;
        public string catalogModifiedAt;
        public List<FirmwareSkeleton> firmware = new List<FirmwareSkeleton>();
    }
}
