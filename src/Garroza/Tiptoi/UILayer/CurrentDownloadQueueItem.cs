/*
 * Adds two progress bar fills and install-type-specific completion animations to a download queue
 * item. PlayCompletedAnimation fills the bar, then picks the PC or pen trigger and clip length
 * depending on whether the item is download-only.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class CurrentDownloadQueueItem : DownloadQueueItem
    {
        [Space] [InjectedComponent(true)] [SerializeField]
        private Image _localProgressbarFill;

        [InjectedComponent(true)] [SerializeField]
        private Image _penProgressbarFill;

        [InjectedAsset(true)] [SerializeField] private AnimationClip _completedAnimationClipPen;
        
        [InjectedAsset(true)] [SerializeField] private AnimationClip _completedAnimationClipPC;
        
        #region Protected properties

        protected const string COMPLETE_PEN_TRIGGER = "CompletePen";
        protected const string COMPLETE_PC_TRIGGER = "CompletePC";

        #endregion
        
        /// <summary>
        /// Without data, no animation plays and the callback gets false. For a DownloadOnly item,
        /// the CompletePC trigger and PC clip length are used, and the callback receives false; for
        /// other install types it receives true.
        /// </summary>
        public void PlayCompletedAnimation(OnDownloadAnimationCompleted onCompleted)
        {
            if (this.Data.IsPresent)
            {
                this.Progress = 1;
                bool isPCOnly = this.Data.Get().InstallType == InstallType.DownloadOnly;
                PlayAnimation(isPCOnly ? COMPLETE_PC_TRIGGER : COMPLETE_PEN_TRIGGER , isPCOnly ? _completedAnimationClipPC.length : _completedAnimationClipPen.length,
                    () => onCompleted(this.Data.Get().InstallType != InstallType.DownloadOnly));
            } else
            {
                onCompleted(false);
            }
        }
        
        /// <summary>
        /// The bar is cleared after the base cancel animation has been started.
        /// </summary>
        public override void PlayCancelAnimation(OnAnimationCompleted onCompleted = null)
        {
            base.PlayCancelAnimation(onCompleted);
            this.Progress = 0;
        }
        
        /// <summary>
        /// Clears both completion triggers along with the base ones, so a stale trigger cannot
        /// replay.
        /// </summary>
        protected override void ResetTriggers()
        {
            base.ResetTriggers();
            Animator.ResetTrigger(COMPLETE_PC_TRIGGER);
            Animator.ResetTrigger(COMPLETE_PEN_TRIGGER);
        }

        /// <summary>
        /// Write-only: the same fill amount goes to both the local and the pen bar.
        /// </summary>
        public float Progress
        {
            set
            {
                this._localProgressbarFill.fillAmount = value;
                this._penProgressbarFill.fillAmount = value;
            }
        }
    }
}
