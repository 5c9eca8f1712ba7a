namespace Garroza.Tiptoi.BusinessLayer
{
    /// <summary>
    /// Registration of a pen: unknown to the server, known without a user, registered to the
    /// current user, or registered to another user.
    /// </summary>
    public enum PenRegistrationStatus
    {
        UNREGISTERED,
        FREE,
        SELF,
        FOREIGN
    }
}
