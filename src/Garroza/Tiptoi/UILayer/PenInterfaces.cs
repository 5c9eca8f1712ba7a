/*
 * Splits the pen logic's surface into small contracts. Views register through one of them to
 * receive pen-state updates, and input that changes what is on the pen goes through another.
 * Install requests have their own contract, and the startup sequence's contract also hands out the
 * install contract.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// Views that show pen state register here while the UI is woken.
    /// </summary>
    public interface IPenDisplayRegistrable {
        void RegisterDownloadScreen(DownloadScreen downloadScreen);
        void RegisterCatalogScreen(CatalogScreen catalogScreen);
        void RegisterAudioScreen(AudioScreen audioScreen);
        void RegisterPenScreen(PenScreen penScreen);
        void RegisterProductDetailOverlay(ProductDetailOverlay productDetailOverlay);
        void RegisterTutorialOverlay();
        void RegisterPenStateRegion(PenStateRegion penStateRegion);
        void RegisterNavigationBar(NavigationBar navigationBar);
        void RegisterDownloadRegion(DownloadQueueRegion downloadRegion);
    }

    public interface IPenConfigurationHandler {
        void OnUninstallProductInput(Product product);
        void OnUninstallAudioInput(AudioProduct audioProduct);
        void OnCopyToPenInput(Product product);
        void OnCopyToPenInput(AudioContentLicense license);
        void OnDeleteRecordingsInput();
        void OnCheckAndDeleteCorruptedFilesInput();
    }

    public interface IPenInstallRequestHandler {
        void OnInstallProductInput(Product product, InstallRequester installRequester);
        /// <summary>
        /// The batch call takes an InstallType instead of an InstallRequester, so a list install
        /// names the kind of install rather than the view that asked for it.
        /// </summary>
        void OnInstallProductsInput(List<Product> products, InstallType installType);
        void OnInstallAudioInput(AudioContentLicense license, InstallRequester installRequester);
    }

    public interface IPenStartupSequenceTools {
        /// <summary>
        /// Startup code reaches install requests through this property, so it never needs the full
        /// pen logic.
        /// </summary>
        IPenInstallRequestHandler InstallRequestHandler { get; }
        void CheckPenLanguageOnStartup();
        void CancelPenLanguageCheckOnStartup();
        bool GetFirmwareNeedsUpdate();
        void UpdateFirmware();
    }
}
