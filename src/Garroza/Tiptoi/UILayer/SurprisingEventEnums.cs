/*
 * Declares completion and download-start callbacks; the download-start callback receives a product
 * id and installer.
 */
namespace Garroza.Tiptoi.UILayer {
    public delegate void OnComplete();

    public delegate void OnStartDownload(string productId, InstallRequester installer);
}
