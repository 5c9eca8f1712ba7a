using System;

namespace Garroza.Tiptoi.PenAccess
{
    /// <summary>
    /// A pen operation was asked for while no pen is connected.
    /// </summary>
    public class NoPenConnectedException : Exception
    {
        public NoPenConnectedException() : base("No pen connected")
        {
        }
    }
}
