using Garroza.Tiptoi.BusinessLayer;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// The requests that boot phases make of the app.
    /// </summary>
    public interface IAppBootupSequenceTools {
        void RequestConfig();
        void RequestCatalog();
        void RequestIndexing(Catalog catalog);
        void RequestPreviewImagePreload();
    }

    /// <summary>
    /// What a boot phase sees of its sequence: the app requests, and the report that it is done.
    /// </summary>
    public interface IBootupPhaseRequestHandler : IAppBootupSequenceTools {
        void OnCurrentPhaseComplete();
    }
}
