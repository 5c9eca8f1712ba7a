namespace Garroza.Tiptoi.UILayer {
    public enum AppState {
        Initialization,
        Bootup,
        Normal,
        Reboot
    }

    /// <summary>
    /// The boot phases, in the order of the default sequence. AppBootupSequence builds one phase per
    /// value, so every value needs a phase class.
    /// </summary>
    public enum AppBootupPhaseKind {
        LanguageInit,
        ConfigRequest,
        ManagerUpdate,
        Tracking,
        CatalogRequest,
        PictureLoading,
        PenUpdate,
        UserLogin
    }

    /// <summary>
    /// DeterminedByOS leaves the cursor to the system and is never sent to the bindings.
    /// </summary>
    public enum CursorKind {
        Arrow,
        Text,
        DeterminedByOS
    }
}
