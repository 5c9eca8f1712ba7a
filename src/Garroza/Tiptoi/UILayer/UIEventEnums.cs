/*
 * Declares tutorial kinds, pen connection states, and callbacks for pen connection changes,
 * language-switch requests and dimension changes.
 */
namespace Garroza.Tiptoi.UILayer {
    public enum TutorialKind {
        Download
    }

    public enum PenState {
        Disconnected,
        Uninitialized,
        Startup,
        Idle,
        Installing
    }

    public delegate void OnPenConnectionChanged();

    public delegate void OnLanguageSwitchRequest(LanguageKind languageKind);

    public delegate void OnNotifyDimensionsChanged();
}
