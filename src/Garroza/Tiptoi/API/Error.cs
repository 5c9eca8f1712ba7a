/*
 * JSON error body with an HTTP status, developer and user messages, a numeric error code and
 * more-info text.
 */
using System;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    [Serializable]
    public class Error : JsonSerializable<Error>
    {
        public int status;
        public string developerMessage;
        public string userMessage;
        public int errorCode;
        public string moreInfo;
    }
}
