/*
 * Exception that carries the HTTP status of a failed response. Communicator throws it for
 * unsuccessful statuses, except 401s recognised as token expiry.
 */
using System;
using System.Net;

namespace Garroza.Tiptoi.API
{
    public class HttpErrorException : Exception
    {
        private readonly HttpStatusCode _status;

        public HttpErrorException(HttpStatusCode status)
        {
            _status = status;
        }

        public HttpErrorException(HttpStatusCode status, string message) : base(message)
        {
            _status = status;
        }

        public HttpStatusCode Status => _status;
    }
}
