/*
 * JSON body for changing a pen's user id and display name.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class PenUpdate : JsonSerializable<PenUpdate>
    {
        public string userId;
        public string displayName;
    }
}
