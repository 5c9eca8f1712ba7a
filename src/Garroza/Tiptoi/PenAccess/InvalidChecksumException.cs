using System;

namespace Garroza.Tiptoi.PenAccess
{
    /// <summary>
    /// A firmware or game file's checksum does not match.
    /// </summary>
    public class InvalidChecksumException : Exception
    {
        public InvalidChecksumException(string message) : base(message)
        {
        }
    }
}
