/*
 * Base component that gives UI elements shortcuts to their active flag, RectTransform size,
 * anchored position and the shared LocalizationManager.
 */
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
	public class UIElement : MonoBehaviour
	{
        public bool Active
        {
            get
            {
                // Uses activeSelf, so this can be true while an inactive parent keeps the element
                // hidden.
                return gameObject.activeSelf;
            }
            set
            {
                gameObject.SetActive(value);
            }
        }

		public RectTransform RectTransform 
		{
			// Null when the object has a plain Transform, and then every size and position member
			// below throws.
			get { return gameObject.transform as RectTransform; }
		}

        public virtual float Width
        {
            get
            {
                // Unscaled size of the rect. Setting goes through SetSizeWithCurrentAnchors, which
                // adjusts sizeDelta so the rect gets that size under its current anchors.
                return RectTransform.rect.width;
            }
            set
            {
                RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value);
            }
        }

        public virtual float Height
        {
            get
            {
                return RectTransform.rect.height;
            }
            set
            {
                RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value);
            }
        }

        public virtual Dimensions Dimensions
        {
            get
            {
                return new Dimensions(Width, Height);
            }
            set
            {
                // Width is set before height, each through the virtual property, so subclass
                // overrides apply.
                Width = value.width;
                Height = value.height;
            }
        }

        public Vector2 AnchoredPosition
        {
            get
            {
                return RectTransform.anchoredPosition;
            }
            set
            {
                RectTransform.anchoredPosition = value;
            }
        }

        public LocalizationManager Localizer
        {
            get
            {
                return LocalizationManager.Instance;
            }
        }
	}
}
