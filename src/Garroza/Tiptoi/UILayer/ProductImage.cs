/*
 * Shows a downloadable picture with a placeholder while it loads, and optionally a shadow frame
 * around it. Setting Image withdraws any pending request for the old picture and asks the picture
 * loader for the new one. The loader calls OnImageReady with the sprite, which swaps the
 * placeholder for the picture and notifies the shadow frame handler. Pending requests are also
 * withdrawn on destroy.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.UI;


namespace Garroza.Tiptoi.UILayer
{
	public class ProductImage : UIElement, IDownloadableImageView, IShadowFrameable
	{
        [InjectedComponent]
		[SerializeField] private GameObject _placeholderImage;
        [InjectedComponent]
		[SerializeField] private Image _mainImage;
        [InjectedComponent]
        [SerializeField]
        private ShadowFrameHandler _shadowFrameHandler;
        /// <summary>
        /// When true, sprites keep their layout position; when false, wide sprites are shifted so
        /// their top edge lines up with the frame.
        /// </summary>
        [Inline] [SerializeField] private bool _centerWideImages = true;
		private IDownloadableImage _image;
        /// <summary>
        /// True from a load request until OnImageReady or the next assignment; it guards
        /// RemoveRequest so only pending requests are withdrawn.
        /// </summary>
        private bool _imageIsBeingLoaded = false;
        private bool _shadowFrameEnabled = false;


        public IDownloadableImage Image
		{ 
			get { return _image; } 
			set
            {
                if (_image != null && _imageIsBeingLoaded)
                {
                    PictureLoadingManager.instance.RemoveRequest(this, _image);
                }
                _imageIsBeingLoaded = false;
                _image = value;

                _placeholderImage.SetActive(true);
                _mainImage.gameObject.SetActive(false);

                // Null leaves the placeholder shown and requests nothing.
                if (value == null)
                {
                    return;
                }

                _imageIsBeingLoaded = true;
				PictureLoadingManager.instance.LoadImage(value, this);
			}
		}

        /// <summary>
        /// Unlike assigning null, this does not withdraw a pending load, so a later OnImageReady
        /// can still show a picture.
        /// </summary>
        public void ClearPicture()
        {
            _placeholderImage.SetActive(true);
            _mainImage.gameObject.SetActive(false);
            _mainImage.sprite = null;
            _shadowFrameHandler.OnSpriteChanged(this);
        }

        public void OnImageReady(Sprite sprite)
        {
            _imageIsBeingLoaded = false;
            _placeholderImage.SetActive(false);
            _mainImage.gameObject.SetActive(true);
            _mainImage.sprite = sprite;
            _shadowFrameHandler.OnSpriteChanged(this);

            if (_centerWideImages)
            {
                return;
            }

            // Cover images are expected as squares, cropped from the top side.
            // If these images for some reason are provided in a non-square ratio, we need to re-align the image
            // to the top-border

            if (sprite.textureRect.width > sprite.textureRect.height)
            {
                AlignToTopBorder(_mainImage);
            }
            else
            {
                // Square or tall sprites are reset to the centered position, undoing an earlier
                // top alignment.
                MainImageRectTransform.anchoredPosition = Vector2.zero;
            }
        }

        void OnDestroy()
        {
            if (Image != null && _imageIsBeingLoaded)
            {
                PictureLoadingManager.instance.RemoveRequest(this, Image);
            }
        }
        
        /// <summary>
        /// Moves the image up by half the overflow in display units: a 400x300 sprite in a 200-wide
        /// rect gives (100 / 2) * 0.5 = 25.
        /// </summary>
        private void AlignToTopBorder(Image image)
        {
            float sizeDifference = image.sprite.textureRect.width - image.sprite.textureRect.height;
            float scaleFactor = image.rectTransform.rect.width / image.sprite.textureRect.width;
            image.rectTransform.anchoredPosition = new Vector2(0, (sizeDifference / 2f) * scaleFactor);
        }
        #region Static definitions
        public RectTransform MainImageRectTransform => _mainImage.rectTransform;
        #endregion

        #region IShadowFrameable

        public bool ShadowFrameEnabled
        {
            get
            {
                return _shadowFrameEnabled;
            }
            set
            {
                _shadowFrameEnabled = value;
                _shadowFrameHandler.OnEnabledChanged(this);
            }
        }

        public Image ShadowTargetImage => _mainImage;

        /// <summary>
        /// The shadow frame becomes the first sibling, so it draws behind the other children.
        /// </summary>
        public int ShadowSiblingIndex => 0;
        #endregion
    }
}
