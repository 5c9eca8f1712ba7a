/*
 * Moves and resizes one product picture between two RectTransforms while its Animation clip plays.
 * Animate captures both endpoints, registers UpdateTransform with the UpdateManager and starts a
 * realtime wait as long as the clip. UpdateTransform blends size and center by _parameter. When
 * the wait ends the update is deregistered and the callback runs. Cancel stops the clip, the wait
 * and the update, so the callback never fires.
 */
using System.Collections;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.BusinessLayer;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductAnimatorItem : UIElement
    {
        [InjectedComponent(true)]
        [SerializeField]
        private ProductImage _productImage;

        /// <summary>
        /// Blend factor from 0 at the start anchor to 1 at the end; nothing in this class writes
        /// it.
        /// </summary>
        [AnimatableRanged(0f, 1f, true)]
        [SerializeField]
        private float _parameter;

        private Vector3 _fromPosition;
        private Vector3 _toPosition;

        private Dimensions _fromDimensions;
        private Dimensions _toDimensions;

        private OnAnimationCompleted _onCompleted;

        /// <summary>
        /// Endpoints are captured once, so later anchor moves are not followed. Sizes are rect size
        /// times local scale: a rect 100 wide at scale 2 starts 200 wide.
        /// </summary>
        public void Animate(Picture productPicture, RectTransform startAnchor, RectTransform endAnchor, OnAnimationCompleted onCompleted)
        {
            _fromDimensions = new Dimensions(
                startAnchor.rect.width * startAnchor.localScale.x,
                startAnchor.rect.height * startAnchor.localScale.y
            );

            _toDimensions = new Dimensions(
                endAnchor.rect.width * endAnchor.localScale.x,
                endAnchor.rect.height * endAnchor.localScale.y
            );

            _onCompleted = onCompleted;

            _fromPosition = GetWorldPosition(startAnchor);
            _toPosition = GetWorldPosition(endAnchor);

            UpdateManager.Instance.RegisterUpdateCallback(UpdateTransform);

            var animation = gameObject.GetComponent<Animation>();
            StartCoroutine(WaitForAnimationCompletion(animation.clip.length));
            animation.Play();

            _productImage.Image = productPicture;
        }

        private void UpdateTransform()
		{
            // Mathf.Lerp clamps the factor to 0..1, so from width 100 to 300 at 0.25 gives 150.
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(_fromDimensions.width, _toDimensions.width, _parameter));
            RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(_fromDimensions.height, _toDimensions.height, _parameter));
            transform.position = Vector3.Lerp(_fromPosition, _toPosition, _parameter);
        }

        private IEnumerator WaitForAnimationCompletion(float time)
        {
            // A realtime wait, so the completion time ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(time);
            UpdateManager.Instance.DeregisterUpdateCallback(UpdateTransform);
            _onCompleted();
        }

        public void Cancel()
        {
            gameObject.GetComponent<Animation>().Stop();
            StopAllCoroutines();
            UpdateManager.Instance.DeregisterUpdateCallback(UpdateTransform);
        }

        /// <summary>
        /// Center of the rect in world space. GetWorldCorners fills bottom-left, top-left,
        /// top-right and bottom-right, so corners (0,0) and (200,100) give (100,50).
        /// </summary>
        private Vector3 GetWorldPosition(RectTransform rectTransform)
        {
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);
            return worldCorners[0] + (worldCorners[2] - worldCorners[0])/2;
        }
    }
}
