/*
 * Shows one entry of the download queue together with a cancel button that reacts to hover and
 * press. Wake must run first: it wires the button's pointer callbacks, hides the content and the
 * hover graphics, and fetches the Animator that every animation call uses. Feed then switches the
 * item between two states. With an entry it shows the local or pen bar and plays the idle
 * animation; without one it plays the reset animation. The cancel animation hides the button and
 * can fire a callback once the clip's length has passed in real time. Starting any later animation
 * cancels that pending callback.
 */
namespace Garroza.Tiptoi.UILayer
{
    using SolbeVan.Fenvitia.Attributo;
    using Garroza.Tiptoi.Common;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class DownloadQueueItem : UIElement
    {
        [InjectedComponent(true), SerializeField]
        private GameObject _content;
        [InjectedComponent(true), SerializeField]
        private ProductImage _productImage;
        [InjectedComponent(true), SerializeField, Space]
        protected ForwardingButton cancelButton;
        [InjectedComponent(true), SerializeField]
        private GameObject _cancelButtonGraphics;
        [InjectedComponent(true), SerializeField]
        private Image _cancelButtonImage;
        [InjectedAsset(true), SerializeField]
        private Sprite _cancelButtonUpSprite;
        [InjectedAsset(true), SerializeField]
        private Sprite _cancelButtonDownSprite;
        [InjectedComponent(true), SerializeField]
        private TipToiTextMesh _cancelTextMesh;
        [InjectedComponent(true), SerializeField, Space]
        private GameObject _localbar;
        [InjectedComponent(true), SerializeField]
        private GameObject _penBar;
        [InjectedAsset(true), SerializeField, Space]
        private AnimationClip _cancelAnimationClip;
        /// <summary>
        /// The animation methods pass the same literal strings rather than these constants.
        /// </summary>
        protected const string IDLE_ANIMATOR_TRIGGER = "Idle";
        protected const string CANCEL_ANIMATOR_TRIGGER = "Cancel";
        protected const string RESET_ANIMATOR_TRIGGER = "Reset";
        /// <summary>
        /// Set in Wake; it receives the fed entry when the cancel button is clicked.
        /// </summary>
        private Action<DownloadQueueItemData> _onCancelButtonClick;

        private void OnCancelButtonClick(PointerEventData eventData)
        {
            // Calls Get on Data, so this relies on the button being active only while Data is
            // present, which Feed arranges.
            this._onCancelButtonClick(this.Data.Get());
        }

        private void OnCancelButtonDown(PointerEventData eventData)
        {
            this._cancelButtonImage.sprite = this._cancelButtonDownSprite;
        }

        private void OnCancelButtonEnter(PointerEventData eventData)
        {
            this._cancelButtonGraphics.SetActive(true);
            // If the left mouse button is already held when the pointer enters, the pressed sprite
            // shows at once.
            this._cancelButtonImage.sprite = !UnityEngine.Input.GetMouseButton(0) ? this._cancelButtonUpSprite : this._cancelButtonDownSprite;
        }

        private void OnCancelButtonExit(PointerEventData eventData)
        {
            this._cancelButtonGraphics.SetActive(false);
            this._cancelButtonImage.sprite = this._cancelButtonUpSprite;
        }

        private void OnCancelButtonUp(PointerEventData eventData)
        {
            this._cancelButtonImage.sprite = this._cancelButtonUpSprite;
        }

        /// <summary>
        /// The button is hidden first. onCompleted waits the full clip length, so a caller's
        /// cleanup runs only after the clip has played out.
        /// </summary>
        public virtual void PlayCancelAnimation(OnAnimationCompleted onCompleted = null)
        {
            this.cancelButton.gameObject.SetActive(false);
            this.PlayAnimation("Cancel", this._cancelAnimationClip.length, onCompleted);
        }

        public virtual void PlayIdleAnimation()
        {
            this.PlayAnimation("Idle", 0f, null);
        }

        protected void PlayAnimation(string trigger, float clipLength, OnAnimationCompleted onCompleted = null)
        {
            // Nothing happens while the element is inactive, and that includes the completion
            // callback.
            if (this.Active)
            {
                // Stopping coroutines drops a completion callback still pending from an earlier
                // animation, so only the latest call can fire one.
                base.StopAllCoroutines();
                this.cancelButton.gameObject.SetActive(false);
                // Clearing Idle and Cancel keeps a trigger left over from an earlier call from
                // firing after the new one.
                this.ResetTriggers();
                if (base.isActiveAndEnabled)
                {
                    this.Animator.Update(Time.deltaTime);
                    this.Animator.SetTrigger(trigger);
                }
                // Idle and Reset pass a length of 0, so they never schedule a callback.
                if ((clipLength > 0f) && (onCompleted != null))
                {
                    base.StartCoroutine(this.WaitForAnimationCompletion(clipLength, onCompleted));
                }
            }
        }

        public virtual void Feed(Optional<DownloadQueueItemData> data)
        {
            this.Data = data;
            if (this.Data.IsPresent)
            {
                DownloadQueueItemData itemData = this.Data.Get();
                // DownloadOnly entries show the local bar, and every other install type shows the
                // pen bar.
                this._localbar.SetActive(itemData.InstallType == InstallType.DownloadOnly);
                this._penBar.SetActive(itemData.InstallType != InstallType.DownloadOnly);
                // Matches the hover graphics to the latest pointer position, so an entry fed under
                // a resting pointer shows them at once.
                this._cancelButtonGraphics.SetActive(this.cancelButton.PointerIsHovering(TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData()));
                // This must come before the button is re-enabled, because PlayAnimation hides the
                // button.
                this.PlayIdleAnimation();
                this.cancelButton.gameObject.SetActive(true);
                this._productImage.Image = itemData.Picture;
            }
            else
            {
                this.cancelButton.gameObject.SetActive(false);
                this.PlayAnimation("Reset", 0f, null);
            }
        }

        private IEnumerator WaitForAnimationCompletion(float time, OnAnimationCompleted onCompleted)
        {
            // A real-time wait, so the callback timing ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(time);
            if (onCompleted != null)
            {
                onCompleted();
            }
        }

        public void Wake(Action<DownloadQueueItemData> onCancelButtonClick)
        {
            this._onCancelButtonClick = onCancelButtonClick;
            this.cancelButton.PointerClickCallback = new PointerEventCallback(this.OnCancelButtonClick);
            this.cancelButton.PointerUpCallback = new PointerEventCallback(this.OnCancelButtonUp);
            this.cancelButton.PointerDownCallback = new PointerEventCallback(this.OnCancelButtonDown);
            this.cancelButton.PointerEnterCallback = new PointerEventCallback(this.OnCancelButtonEnter);
            this.cancelButton.PointerExitCallback = new PointerEventCallback(this.OnCancelButtonExit);
            this._cancelButtonGraphics.SetActive(false);
            this._content.SetActive(false);
            this._productImage.ShadowFrameEnabled = true;
            this.Animator = this.gameObject.GetComponent<Animator>();
        }

        public void Localize()
        {
            this._cancelTextMesh.Text = LocalizationManager.Instance.Get("header_download_cancel");
        }

        protected virtual void ResetTriggers()
        {
            this.Animator.ResetTrigger("Idle");
            this.Animator.ResetTrigger("Cancel");
        }

        protected UnityEngine.Animator Animator { get; set; }

        protected Optional<DownloadQueueItemData> Data { get; set; }

        /// <summary>
        /// DownloadQueueRegion compares this to find which item shows a canceled product. It is an
        /// empty string when nothing is fed.
        /// </summary>
        public string ProductId
        {
            get
            {
                return (!this.Data.IsPresent ? "" : this.Data.Get().Id);
            }
        }

        /// <summary>
        /// DownloadQueueRegion returns this as its ProductAnimatorDestination.
        /// </summary>
        public RectTransform ImageRectTransform
        {
            get
            {
                return this._productImage.MainImageRectTransform;
            }
        }
    }
}
