/*
 * JSON body for a license update that carries only a pen serial number.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class AudioContentLicenseUpdate : JsonSerializable<AudioContentLicenseUpdate>
    {
        public string penSerialNumber;
    }
}
