/*
 * JSON shape for one audio content license, linking a content id and a user id to a pen serial
 * number.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class AudioContentLicenseSkeleton : JsonSerializable<AudioContentLicenseSkeleton>
    {
        public string id;
        public string contentId;
        public string userId;
        public string penSerialNumber;
    }
}
