/*
 * Exception that Communicator throws when a request fails at the network level without timing out.
 */
using System;

namespace Garroza.Tiptoi.API
{
    public class NetworkErrorException : Exception
    {
        public NetworkErrorException()
        {
            
        }
        public NetworkErrorException(string message) : base(message)
        {
        }
    }
}
