/*
 * Client token read from JSON, whose absolute expiry is computed after deserialization. On the
 * first read time_expires is empty, so expiry becomes now plus expires_in seconds and is written
 * back as a round-trip ("o") string. On later reads that stored string is parsed instead, so
 * reloading a saved token does not push its expiry forward.
 */
using System;
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.API
{
    public class ClientToken : JsonSerializable<ClientToken>
    {
        [SerializeField] private string access_token;
        [SerializeField] private string token_type;
        [SerializeField] private int expires_in;
        [SerializeField] private string scope;
        [SerializeField] private string jti;
        
        [SerializeField] private string time_expires;

        private DateTime _timeExpires;

        public override void CalculatePostSerializationValues()
        {
            base.CalculatePostSerializationValues();
            if (string.IsNullOrEmpty(time_expires))
            {
                _timeExpires = DateTime.UtcNow.AddSeconds(expires_in);
                time_expires = _timeExpires.ToString("o");
                Debug.Log("Fresh client token created, expires: " + time_expires);
            }
            else
            {
                _timeExpires = DateTime.Parse(time_expires).ToUniversalTime();
                Debug.Log("Existing client token created, expires: " + time_expires);
            }
        }

        public string AccessToken => access_token;

        private DateTime TimeExpires => _timeExpires;

        /// <summary>
        /// Reports expired one second early: a token expiring at 12:00:00.5 UTC counts as expired
        /// from 11:59:59.5 UTC.
        /// </summary>
        public bool IsExpired => TimeExpires.CompareTo(DateTime.UtcNow.AddSeconds(1)) < 0;
    }
}
