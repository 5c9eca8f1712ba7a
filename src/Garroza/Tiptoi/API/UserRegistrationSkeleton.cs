/*
 * JSON form of a user registration sent to the server; FromUserRegistration copies the five
 * business-layer properties one to one into the lowercase public fields.
 */
using System;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class UserRegistrationSkeleton : JsonSerializable<UserRegistrationSkeleton>
    {
        public string gender;
        public string lastname;
        public string name;
        public string mail;
        public bool registerForNewsletter;

        /// <summary>
        /// A null registration throws NullReferenceException on the first property read.
        /// </summary>
        public static UserRegistrationSkeleton FromUserRegistration(UserRegistration registration)
        {
            return new UserRegistrationSkeleton
            {
                gender = registration.Gender, lastname = registration.Lastname, name = registration.Name,
                mail = registration.Mail, registerForNewsletter = registration.RegisterForNewsletter
            };
        }
    }
}
