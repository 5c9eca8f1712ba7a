using System;

namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Encapsulates information about an installation error.
    /// </summary>
    public class InstallErrorToken
    {
        /// <summary>
        /// The error that caused the installation to fail.
        /// </summary>
        public Exception Error;

        /// <summary>
        /// Is there an error?
        /// </summary>
        public bool HasError { get { return Error != null; } }
    }
}
