/*
 * Shows or hides a dropdown's items by changing its own RectTransform height between 0 and an
 * expanded height, and activates the items container while open. Expand and Retract choose between
 * an immediate snap (SetExpanded, SetRetracted) and a per-frame coroutine. The coroutine steps
 * _animationProgress between 0 and 1 and maps it through _animationCurve. _isExpanded changes only
 * when an end state is reached, so an interrupted animation resumes from its current progress in
 * the new direction. Wake must run before the other members because it caches the RectTransform,
 * the expanded height and the item height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownRectMonobehaviour : UIElement
    {
        [InjectedComponent]
        [SerializeField] private RectTransform _itemsContainer;
        [InjectedAsset]
        [SerializeField] private GameObject _dropdownRectItemPrefab;
        
        [Inline]
        [SerializeField] private AnimationCurve _animationCurve;
        [Inline]
        [Tooltip("DropdownRect controls how many items are shown with its rect size and attached mask. If true, DropdownRect's height will be set to that of itemsContainer, showing all items.")]
        [SerializeField] private bool _rectCoversAllItems;
        [Inline]
        [SerializeField] private float _bottomPadding;
        
        /// <summary>
        /// Progress step per frame. Starting from 0, the loop takes seven frames to pass 1 (0.15,
        /// 0.30 … 0.90, 1.05), and then the final state is set exactly.
        /// </summary>
        private const float ANIMATION_SPEED = .15f;
        private RectTransform _rectTransform;
        private Coroutine _animationCoroutine;
        private float _animationProgress;
        /// <summary>
        /// Height used when fully open. It starts as the editor-set height plus the bottom padding,
        /// and each Expand overwrites it when _rectCoversAllItems is set.
        /// </summary>
        private float _expandedRectHeight;
        private float _itemHeight;
        private bool _isExpanded;
        
        public virtual void Wake()
        {
            _rectTransform = GetComponent<RectTransform>();
            // Reads the height before SetRetracted collapses the rect to 0.
            _expandedRectHeight = _rectTransform.sizeDelta.y + _bottomPadding;
            _itemHeight = _dropdownRectItemPrefab.GetComponent<RectTransform>().rect.height;
            // Starting retracted also invokes RectractedCompleteCallback if one is already set.
            SetRetracted();
        }

        public virtual void Expand(bool animate = true)
        {
            // A running animation means the rect is mid-way. Treating it as retracted lets the
            // expand continue from the current progress instead of being skipped.
            if (_animationCoroutine != null) {
                StopCurrentAnimation();
                _isExpanded = false;
            }
            
            if (_rectCoversAllItems) {
                // Uses the items container height, which DropdownRect sets in LayoutItems, so
                // items should be laid out before expanding.
                _expandedRectHeight = ItemsContainer.rect.height + _bottomPadding;
            }
            
            // If already open, the rect snaps to the possibly updated height.
            if (IsExpanded) {
                SetExpanded();
            }else
            {
                if (animate) {
                    PlayExpandAnimation();
                }else {
                    SetExpanded();
                }
            }
        }

        public virtual void Retract(bool animate = true)
        {
            // Mirror of Expand: a running animation counts as expanded, so the retraction resumes
            // from the current progress.
            if (_animationCoroutine != null) {
                StopCurrentAnimation();
                _isExpanded = true;
            }
            
            if (!IsExpanded)
            {
                SetRetracted();
            }else
            {
                if (animate) {
                    PlayRetractAnimation();
                }else {
                    SetRetracted();
                }
            }
        }

        protected virtual void SetExpanded()
        {
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, _expandedRectHeight);
            _itemsContainer.gameObject.SetActive(true);
            _animationProgress = 1;
            _isExpanded = true;
        }

        /// <summary>
        /// Invokes RectractedCompleteCallback every time it runs, including during Wake and when
        /// Retract is called on an already retracted dropdown.
        /// </summary>
        protected virtual void SetRetracted()
        {
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, 0);
            _itemsContainer.gameObject.SetActive(false);
            _animationProgress = 0;
            _isExpanded = false;
            
            if (RectractedCompleteCallback != null) {
                RectractedCompleteCallback();
            }
        }

        private void PlayExpandAnimation()
        {
            StopCurrentAnimation();
            // The container is activated up front so items show while the rect grows. On
            // retraction it is deactivated only at the end, in SetRetracted.
            _itemsContainer.gameObject.SetActive(true);
            _animationCoroutine = StartCoroutine(AnimationUpdate(true));
            
        }

        private void PlayRetractAnimation()
        {
            StopCurrentAnimation();
            _animationCoroutine = StartCoroutine(AnimationUpdate(false));
        }

        private void StopCurrentAnimation()
        {
            if (_animationCoroutine != null) {
                StopCoroutine(_animationCoroutine);
                _animationCoroutine = null;
            }
        }

        /// <summary>
        /// Advances by ANIMATION_SPEED each frame. The last step can overshoot past 1 or below 0
        /// before the loop ends, and the completion handler then snaps to the exact end state.
        /// </summary>
        private IEnumerator AnimationUpdate(bool expand)
        {
            if (expand) {
                while (_animationProgress < 1f) {
                    _animationProgress += ANIMATION_SPEED;
                    DisplayProgress(_animationProgress);
                    yield return null;
                }
                OnExpandAnimationComplete();
            }else{
                while (_animationProgress > 0f) {
                    _animationProgress -= ANIMATION_SPEED;
                    DisplayProgress(_animationProgress);
                    yield return null;
                }
                OnRetractAnimationComplete();
            }
        }

        protected virtual void DisplayProgress(float progress)
        {
            float animationProgress = _animationCurve.Evaluate(progress);
            // The curve output scales the expanded height. For example, a curve value of 0.5 with
            // an expanded height of 300 gives 150.
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, animationProgress * _expandedRectHeight);
        }

        private void OnExpandAnimationComplete()
        {
            StopCurrentAnimation();
            SetExpanded();
        }

        private void OnRetractAnimationComplete()
        {
            StopCurrentAnimation();
            SetRetracted();
        }

        public void Hide(bool animate = false)
        {
            // The animation is stopped before Retract runs. A dropdown caught mid-expand is still
            // flagged retracted, so it snaps closed; one caught mid-retract is still flagged
            // expanded, so it retracts as requested.
            StopCurrentAnimation();
            Retract(animate);
        }

        private void OnDisable()
        {
            // When the object is disabled during an animation, the state the animation was heading
            // for is applied at once. During an expand _isExpanded is still false, so the rect
            // snaps open; during a retract it is still true, so the rect snaps closed.
            if (_animationCoroutine != null) {
                if (IsExpanded) {
                    SetRetracted();
                }else{
                    SetExpanded();
                }
            }
        }

        public RectTransform ItemsContainer
        {
            get
            {
                return _itemsContainer;
            }
        }

        public Vector2 ItemsContainerSize
        {
            get
            {
                return _itemsContainer.sizeDelta;
            }
            set
            {
                _itemsContainer.sizeDelta = value;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
        }

        public float ItemHeight
        {
            get
            {
                return _itemHeight;
            }
            protected set
            {
                _itemHeight = value;
            }
        }

        protected float ExpandedRectHeight
        {
            get
            {
                return _expandedRectHeight;
            }
            set
            {
                _expandedRectHeight = value;
            }
        }

        protected float BottomPadding
        {
            get
            {
                return _bottomPadding;
            }
        }

        public virtual GameObject DropdownRectItemPrefab
        {
            get
            {
                return _dropdownRectItemPrefab;
            }
            set
            {
                _dropdownRectItemPrefab = value;
                // Recomputes the item height from the new prefab's sizeDelta height, whereas Wake
                // uses its rect height.
                _itemHeight = _dropdownRectItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
            }
        }

        public Action RectractedCompleteCallback { get; set; }
    }
}
