/*
 * Callback interfaces through which controllers report events back to their owners: user logout,
 * pen connection changes and errors, finished config and catalog downloads, preview image
 * progress, and UI clicks.
 */
using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// Marks the owner of the UserInterfaceController; nothing is called through it.
    /// </summary>
    public interface IUserInterfaceControllerAuthority {
    }

    public interface IUserControllerAuthority {
        void OnUserLoggedOut();
    }

    public interface IPenControllerAuthority {
        void OnPenConnected();
        void OnPenDisconnected(PenState stateBefore);
        void OnPenError();
        /// <summary>
        /// Perform and Cancel form a pair, so a started language check can be stopped.
        /// </summary>
        void PerformPenStartupLanguageCheck();
        void CancelPenStartupLanguageCheck();
    }

    public interface IManagerControllerAuthority {
        void OnConfigDownloadComplete(Config config);
        void OnCatalogDownloadComplete(Catalog catalog);
        void OnPreloadPreviewImagesProgress(float progress);
        void OnPreloadPreviewImagesComplete();
    }

    public interface IMainUIViewControllerAuthority {
        /// <summary>
        /// Reports navigation clicks with the same NavigationBarButtonKind that the control frame
        /// uses.
        /// </summary>
        void OnNavigationBarButtonClicked(NavigationBarButtonKind buttonKind);
        void OnCanvasDimensionsChanged();
    }

    public interface IControlFrameAuthority {
        void OnSettingsButtonClicked();
        void OnNavigationBarButtonClicked(NavigationBarButtonKind kind);
    }
}
