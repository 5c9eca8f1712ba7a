/*
 * Exception that Communicator throws when a 401 response's WWW-Authenticate header contains both
 * marker strings defined below.
 */
using System;

namespace Garroza.Tiptoi.API
{
    public class AccessTokenExpiredException : Exception
    {
        public const string InvalidTokenContent = "invalid_token";
        public const string TokenExpiredContent = "Access token expired";

        public AccessTokenExpiredException()
        {
        }

        public AccessTokenExpiredException(string message) : base(message)
        {
        }
    }
}
