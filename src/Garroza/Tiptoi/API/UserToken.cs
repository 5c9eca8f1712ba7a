/*
 * Keeps the server's token response in private serialized fields and derives expiry from them.
 * CalculatePostSerializationValues turns the relative expires_in into an absolute time, stored as
 * a round-trip "o" string, so expiry still holds after the token is stored and reloaded.
 */
using System;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.API
{
    /// <summary>
    /// OAuth token of a user (password or refresh grant): the client token's fields plus the
    /// refresh token. The user id and the refresh token's expiry come from the JWT payloads.
    /// </summary>
    [Serializable]
    public class UserToken : JsonSerializable<UserToken>
    {
        [SerializeField] private string access_token;
        [SerializeField] private string token_type;
        [SerializeField] private int expires_in;
        [SerializeField] private string scope;
        [SerializeField] private string jti;
        [SerializeField] private string refresh_token;

        [SerializeField] private string time_expires;

        public override void CalculatePostSerializationValues()
        {
            base.CalculatePostSerializationValues();
            // Only the first call stamps; a reloaded token keeps its original expiry time.
            if (string.IsNullOrEmpty(time_expires))
            {
                time_expires = DateTime.UtcNow.AddSeconds(expires_in).ToString("o");
            }
        }

        public string AccessToken => access_token;

        public string RefreshToken => refresh_token;

        public string UserId => JwtToken.FromAccessToken(access_token).payload.user_name;

        /// <summary>
        /// Without a stamp, falls back to the access token's exp claim in Unix seconds.
        /// </summary>
        private DateTime TimeExpires => string.IsNullOrEmpty(time_expires)
            ? DateTimeOffset.FromUnixTimeSeconds(JwtToken.FromAccessToken(access_token).payload.exp).UtcDateTime
            : DateTime.Parse(time_expires).ToUniversalTime();

        /// <summary>
        /// A token with less than one second left already reports expired.
        /// </summary>
        public bool IsExpired => TimeExpires.CompareTo(DateTime.UtcNow.AddSeconds(1)) < 0;

        /// <summary>
        /// Reads the refresh token's exp claim on every call and has no stored fallback.
        /// </summary>
        public bool IsRefreshExpired =>
            DateTimeOffset.FromUnixTimeSeconds(JwtToken.FromAccessToken(refresh_token).payload.exp).UtcDateTime
                .CompareTo(DateTime.UtcNow.AddSeconds(1)) < 0;
    }
}
