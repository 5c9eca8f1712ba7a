/*
 * JSON form of a user as the server returns it; pens starts as an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class UserSkeleton : JsonSerializable<UserSkeleton>
    {
        public string id;
        public string mail;
        public string name;
        public string gender;
        public string lastname;
        public string username;
        public List<PenRegistrationSkeleton> pens = new List<PenRegistrationSkeleton>();
    }
}
