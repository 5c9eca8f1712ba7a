/*
 * JSON form of a pen registration: serial number, user id and display name. FromPenRegistration
 * copies these three values from a business-layer PenRegistration, and its argument must not be
 * null.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class PenRegistrationSkeleton : JsonSerializable<PenRegistrationSkeleton>
    {
        public string serialNumber;
        public string userId;
        public string displayName;

        public static PenRegistrationSkeleton FromPenRegistration(PenRegistration registration)
        {
            return new PenRegistrationSkeleton
            {
                userId = registration.UserId, displayName = registration.DisplayName,
                serialNumber = registration.SerialNumber
            };
        }
    }
}
