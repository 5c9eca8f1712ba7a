namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// None is the zero value and stands for "not chosen yet". The names are parsed back with
    /// Enum.Parse.
    /// </summary>
    public enum AccountGender {
        None,
        Male,
        Female
    }
}
