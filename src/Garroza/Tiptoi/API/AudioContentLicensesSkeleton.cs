/*
 * JSON wrapper for a list of license records; the list starts out empty rather than null.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class AudioContentLicensesSkeleton : JsonSerializable<AudioContentLicensesSkeleton>
    {
        public List<AudioContentLicenseSkeleton> ContentLicenses = new List<AudioContentLicenseSkeleton>();
    }
}
