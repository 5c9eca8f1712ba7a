namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// The UI language. The names are the language columns of the localisation table, and the
    /// per-language sprite arrays are indexed by the value, so none stays 0 and the order is fixed.
    /// </summary>
    public enum LanguageKind {
        none = 0,
        de,
        fr,
        it,
        nl,
        ru
    }
}
