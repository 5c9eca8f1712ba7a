/*
 * Exception that Communicator throws when a 401 WWW-Authenticate header contains both strings
 * below. It shares the invalid_token marker with AccessTokenExpiredException, so the expiry text
 * decides which exception is thrown.
 */
using System;

namespace Garroza.Tiptoi.API
{
    public class RefreshTokenExpiredException : Exception
    {
        public const string InvalidTokenContent = "invalid_token";
        public const string TokenExpiredContent = "Invalid refresh token (expired)";

        public RefreshTokenExpiredException()
        {
            
        }
        public RefreshTokenExpiredException(string message) : base(message)
        {
            
        }
    }
}
