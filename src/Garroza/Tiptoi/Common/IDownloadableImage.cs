namespace Garroza.Tiptoi.Common
{
    /// <summary>
    /// An image that is cached locally and downloaded on first use.
    /// </summary>
    public interface IDownloadableImage
    {
        string ImagePath { get; }

        void GetOrLoadImage(OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null);
    }
}
