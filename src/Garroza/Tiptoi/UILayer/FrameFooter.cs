using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.Common;
using UnityEngine;
namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Footer section of the frame window
    /// </summary>
    public class FrameFooter : UIElement
    {
        #region Inject

        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _legalNoticeTextMesh;

        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _managerVersionTextMesh;

        #endregion

        #region Public methods

        #region UI Lifecycle methods

        public void Localize()
        {
            // we have to use GetComponent here because it is a sub-object of the footer
            TextMeshLinker linker = _legalNoticeTextMesh.GetComponent<TextMeshLinker>();

            _legalNoticeTextMesh.Text =
                TextMeshLinker.ToLinkText(Localizer.Get("footer_legal_notice"),
                    ExternalLinks.GetLegalNoticeUrl(),
                    true);

            // Old callbacks are removed first, so repeated Localize calls on language change do
            // not stack link handlers.
            linker.RemoveCallbacks();
            linker.AddCallback(ExternalLinks.GetLegalNoticeUrl(), () =>
            {
                Application.OpenURL(ExternalLinks.GetLegalNoticeUrl());
            });

            string version = Application.version;
            // Outside production the version reads "<version> dev". In production a trailing space
            // remains after the version.
            string debugTag = DeploymentEnvironment.IsProductionForBackend ? "" : "dev";
            _managerVersionTextMesh.Text = string.Format(Localizer.Get("footer_manager_version_format"), version + " " + debugTag);
        }

        /// <summary>
        /// Initializes this window with its initial data. Should be called before the window is displayed.
        /// Child contents are not activated by this method.
        /// </summary>
        public void Init()
        {
            Layout();
        }

        private void Layout()
        {
            // Debug builds shift the version text 100 units left. Each Init call shifts it again.
            if (Debug.isDebugBuild)
            {
                _managerVersionTextMesh.AnchoredPosition += new Vector2(-100, 0);
            }
        }

        #endregion

        #endregion
    }
}
