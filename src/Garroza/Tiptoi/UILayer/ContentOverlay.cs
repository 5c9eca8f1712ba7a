/*
 * Base for animated overlays with a close button, together with an empty payload type that
 * subclasses extend. Wake must run before Show or Hide, because it fetches the Animator and
 * registers the close handler. Show and Hide set IsShown at once and store a completion callback.
 * They then fire the in or out trigger, cancel any pending wait, start a timed coroutine and call
 * the OnShow or OnHide hook. When the coroutine's time runs out, OnShowingComplete or
 * OnHidingComplete runs and then the stored callback.
 */
namespace Garroza.Tiptoi.UILayer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Garroza.Tiptoi.BusinessLayer;
    using UnityEngine;
    using UnityEngine.UI;
    using SolbeVan.Fenvitia.Attributo;

    //--------------------------------------------------------------------------
    public class ContentOverlayData
    {

    }

    //--------------------------------------------------------------------------
    public abstract class ContentOverlay : UIElement
    {
        [InjectedComponent][SerializeField] private Button _closeButton = null;
        [InjectedAsset][SerializeField] private AnimationClip _inAnimationClip = null;
        [InjectedAsset][SerializeField] private AnimationClip _outAnimationClip = null;

        private const string IN_ANIMATION_TRIGGER = "In";
        private const string OUT_ANIMATION_TRIGGER = "Out";
        // fields
        //----------------------------------------------------------------------
        private Animator _animator;
        /// <summary>
        /// There is a single slot. A later Show or Hide replaces the callback, and
        /// StopAllCoroutines cancels the earlier wait, so the earlier callback never runs.
        /// </summary>
        private Action _onVisibilityAnimationCompleted;

        protected ContentOverlayData data;

        // methods
        //----------------------------------------------------------------------
        public virtual void Wake()
        {
            _animator = gameObject.GetComponent<Animator>();
            _closeButton.onClick.AddListener(this.OnCloseButtonClick);
            // The overlay starts as not shown, without playing any animation.
            this.IsShown = false;
        }

        //----------------------------------------------------------------------
        public bool IsShown { get; private set; }

        //----------------------------------------------------------------------
        public void Show(Action onCompleted = null)
        {
            this.IsShown = true;
            _onVisibilityAnimationCompleted = onCompleted;
            _animator.SetTrigger(IN_ANIMATION_TRIGGER);
            UpdateDisplay();
            // This stops every coroutine on this component, including any that a subclass started.
            StopAllCoroutines();
            StartCoroutine(WaitForInAnimationEvent());
            OnShow();
        }

        //----------------------------------------------------------------------
        public void Hide(Action onCompleted = null)
        {
            this.IsShown = false;
            _onVisibilityAnimationCompleted = onCompleted;
            _animator.SetTrigger(OUT_ANIMATION_TRIGGER);
            StopAllCoroutines();
            StartCoroutine(WaitForOutCompletion());
            OnHide();
        }

        //----------------------------------------------------------------------
        private IEnumerator WaitForInAnimationEvent()
        {
            // Completion is timed to the first animation event of the in clip, not to the clip's
            // end, so the clip needs at least one event. Example: an event at 0.25 s means
            // OnShowingComplete runs 0.25 s after Show.
            yield return new WaitForSeconds(_inAnimationClip.events[0].time);
            OnShowingComplete();
            if(_onVisibilityAnimationCompleted != null)
            {
                _onVisibilityAnimationCompleted();
            }
        }

        //----------------------------------------------------------------------
        private IEnumerator WaitForOutCompletion()
        {
            // Hiding waits for the full out clip length before its completion hooks run.
            yield return new WaitForSeconds(_outAnimationClip.length);
            OnHidingComplete();
            if(_onVisibilityAnimationCompleted != null)
            {
                _onVisibilityAnimationCompleted();
            }
        }

        //----------------------------------------------------------------------
        // used as to determine animation time for show and hide coroutine
        public void AnimationEventDistracter()
        {

        }

        //----------------------------------------------------------------------
        protected virtual void OnShow()
        {

        }

        //----------------------------------------------------------------------
        protected virtual void OnShowingComplete()
        {

        }

        //----------------------------------------------------------------------
        protected virtual void OnHide()
        {

        }

        //----------------------------------------------------------------------
        protected virtual void OnHidingComplete()
        {

        }

        //----------------------------------------------------------------------
        public abstract void Localize();

        //----------------------------------------------------------------------
        public virtual void UpdateDisplay()
        {

        }

        //----------------------------------------------------------------------
        public virtual void SetData(ContentOverlayData dataToDisplay)
        {
            this.data = dataToDisplay;
        }

        //----------------------------------------------------------------------
        public Vector2 GetScreenPointInLocal(Vector3 worldPosition)
        {
            Vector2 local;
            // The argument is used as a screen point, whatever its name. It is converted into this
            // overlay's local rectangle space through the main UI camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.RectTransform, worldPosition, MainUI.Instance.CameraInstance, out local);
            return local;
        }

        //----------------------------------------------------------------------
        public bool Contains(Vector2 point)
        {
            // The point must be in local space, such as the result of GetScreenPointInLocal.
            return this.RectTransform.rect.Contains(point);
        }

        //----------------------------------------------------------------------
        protected virtual void OnCloseButtonClick()
        {
            // By default the overlay asks MainUI to hide it by its own kind. Subclasses such as
            // AccountOverlay override this.
            MainUI.Instance.HideOverlay(this.OverlayKind);
        }

        //----------------------------------------------------------------------
        public abstract ContentOverlayKind OverlayKind { get; }
    }
}
