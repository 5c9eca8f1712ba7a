/*
 * Splits a JWT access token into its three dot-separated parts and decodes the header and payload
 * JSON. The signature part is kept as plain text and is not checked.
 */
using System;
using System.Text;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    public class JwtHeader : JsonSerializable<JwtHeader>
    {
        public string alg;
        public string typ;
    }

    public class JwtPayload : JsonSerializable<JwtPayload>
    {
        public string[] aud;
        public string user_name;
        public string[] scope;
        /// <summary>
        /// JWT expiry as a NumericDate, in seconds since the Unix epoch.
        /// </summary>
        public int exp;
        public string[] authorities;
        public string jti;
        public string client_id;
    }

    public class JwtToken
    {
        public JwtHeader header;
        public JwtPayload payload;
        public string signature;

        /// <summary>
        /// Expects at least three dot-separated parts; with fewer, parts[1] or parts[2] throws
        /// IndexOutOfRangeException. Invalid base64 throws FormatException from
        /// Convert.FromBase64String.
        /// </summary>
        public static JwtToken FromAccessToken(string accessToken)
        {
            var result = new JwtToken();
            var parts = accessToken.Split('.');
            // JWT parts are base64url without padding, so padding is restored before decoding; '-'
            // and '_' are rewritten to '+' and '/' first.
            result.header = JsonSerializable<JwtHeader>.FromJson(
                Encoding.UTF8.GetString(Convert.FromBase64String(Base64Utils.EnsurePadding(parts[0].Replace('-', '+').Replace('_', '/')))));
            result.payload = JsonSerializable<JwtPayload>.FromJson(
                Encoding.UTF8.GetString(Convert.FromBase64String(Base64Utils.EnsurePadding(parts[1].Replace('-', '+').Replace('_', '/')))));
            result.signature = parts[2];
            return result;
        }
    }
}
