/*
 * Popup showing a progress bar drawn by a material; Show resets it to 0.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ProgressPopup : Popup
    {
        [SerializeField]
        [InjectedComponent]
        private RawImage _loadingProgressImage;

        public override void Show(PopupData data)
        {
            base.Show(data);

            Progress = 0f;
        }

        /// <summary>
        /// Write-only: sets the material's "_Progress" float, with no clamping here.
        /// </summary>
        public float Progress { set => _loadingProgressImage.material.SetFloat("_Progress", value); }
    }
}
