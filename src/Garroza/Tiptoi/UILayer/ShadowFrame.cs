/*
 * Sizes a shadow frame to the area a target image's sprite actually covers, keeping the sprite's
 * aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class ShadowFrame : MonoBehaviour
    {
        private Image TargetImage { get; set; }
        /// <summary>
        /// Sprite pixels per display unit, taking the sprite's larger side against the target's
        /// scaled width.
        /// </summary>
        private float SpriteToTargetImageRectRatio
        {
            get { return GetLargestDimensionInPixels(TargetImage.sprite) / GetTargetImageLocalRectSize(); }
        }
        private RectTransform ShadowFrameTransform { get { return GetComponent<RectTransform>(); } }
        private RectTransform TargetImageTransform { get { return TargetImage.GetComponent<RectTransform>(); } }

        public void Encompass(Image image)
        {
            TargetImage = image;
            
            // protects against null sprite (for example when a TTAudio is playing)
            if (TargetImage.sprite == null)
            {
                return;
            }

            Vector2 sizes = CalculateRectSize();
            ShadowFrameTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizes.x);
            ShadowFrameTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizes.y);
        }

        /// <summary>
        /// The larger side maps to the target width and the other keeps the ratio: a 400x200 sprite
        /// in a target 100 wide at scale 1 gives ratio 4 and a 100x50 frame.
        /// </summary>
        private Vector2 CalculateRectSize()
        {
            float width = TargetImage.sprite.textureRect.width / SpriteToTargetImageRectRatio;
            float height = TargetImage.sprite.textureRect.height / SpriteToTargetImageRectRatio;
            return new Vector2(width, height);
        }

        private float GetLargestDimensionInPixels(Sprite sprite)
        {
            float sizeInPixels = sprite.textureRect.width;

            if (sprite.textureRect.height > sizeInPixels)
            {
                sizeInPixels = sprite.textureRect.height;
            }

            return sizeInPixels;
        }

        private float GetTargetImageLocalRectSize()
        {
            // Only width and x scale count, so the sprite's longer side is fitted to the target's
            // width.
            return TargetImageTransform.rect.width * TargetImageTransform.localScale.x;
        }
    }
}
