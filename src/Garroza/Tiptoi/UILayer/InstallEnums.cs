namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// DownloadOnly keeps the product on the computer; the other two write it to the pen.
    /// </summary>
    public enum InstallType {
        InstallOnPen,
        UpdateOnPen,
        DownloadOnly
    }

    /// <summary>
    /// The part of the UI that asked for an install; it picks where the fly-in animation starts.
    /// </summary>
    public enum InstallRequester {
        None,
        PenScreen,
        ProductDetailOverlay,
        DownloadSearchResults,
        DownloadMarketingModule,
        CatalogScreen,
        AudioScreen,
        InstalledProductsDisplay
    }

    /// <summary>
    /// Where an audio licence stands for the connected pen.
    /// </summary>
    public enum AudioLicenseSituation {
        Installed,
        InInstallQueue,
        AlreadyInstalled,
        Installable,
        BlockedByOtherPen
    }
}
