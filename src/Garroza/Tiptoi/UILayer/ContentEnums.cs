namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// None is the zero value and means no screen is shown.
    /// </summary>
    public enum ContentScreenKind {
        None,
        Download,
        Catalog,
        Audio,
        Pen,
        Help
    }

    /// <summary>
    /// None is the zero value and means no overlay.
    /// </summary>
    public enum ContentOverlayKind {
        None,
        Account,
        ProductDetail,
        Settings,
        Tutorial,
        TutorialPrompt,
        WebView,
        WifiPenPrompt
    }

    public enum DownloadScreenState {
        Home,
        SearchResults
    }

    public enum InstalledProductsTabKind {
        None,
        Product,
        Audio
    }
}
