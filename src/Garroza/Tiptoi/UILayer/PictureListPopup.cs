/*
 * Two-button popup that lays out the data's pictures in a fixed row of image slots. Pictures fill
 * the slots in order and are centred as a group with a fixed spacing, and slots beyond the picture
 * count are hidden. When there are more pictures than slots, a counter saying how many were left
 * out appears after the last slot. The whole row then shifts left by half a spacing to make room
 * for it.
 */
using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class PictureListPopup : TwoButtonPopup
    {
        [Space]
        [SerializeField]
        [InjectedComponent]
        private ProductImage[] _images;

        [SerializeField]
        [InjectedAsset]
        private Sprite _placeholderSprite;

        [SerializeField]
        [Inline]
        private float _imagesDistance;

        [SerializeField]
        [InjectedComponent]
        private RectTransform _additionalCounterTransform;

        [SerializeField]
        [InjectedComponent]
        private TipToiTextMesh _additionalCounterTextMesh;

        public override void Show(PopupData data)
        {
            base.Show(data);

            int picturesCount = PopupData.Pictures.Count;
            int additionalCount = picturesCount - _images.Length;
            bool additionalTextVisible = _images.Length < picturesCount;
            float additionalShift = additionalTextVisible ? _imagesDistance / 2f : 0;

            // With 5 pictures, 3 slots and a spacing of 100, the width is 300 and the shift is 50.
            // The images sit at -150, -50 and 50, and the counter at 150.
            float totalImagesWidth = (Mathf.Min(_images.Length, picturesCount) * _imagesDistance);
            // With 2 pictures, 3 slots and a spacing of 100, the width is 200 and there is no
            // shift, so the images sit at -50 and 50, and the third slot and the counter are
            // hidden.
            for (int i = 0; i < _images.Length; ++i)
            {
                if (i < picturesCount)
                {
                    _images[i].RectTransform.anchoredPosition = new Vector2(Mathf.Round(-totalImagesWidth / 2f + (i * _imagesDistance) + _imagesDistance / 2 - additionalShift), 0);
                    _images[i].Image = PopupData.Pictures[i];
                    _images[i].gameObject.SetActive(true);
                    _images[i].ShadowFrameEnabled = true;
                }
                else
                {
                    _images[i].gameObject.SetActive(false);
                }
            }

            _additionalCounterTransform.gameObject.SetActive(additionalTextVisible);
            _additionalCounterTextMesh.RectTransform.anchoredPosition = new Vector2((totalImagesWidth / 2f) + _imagesDistance / 2f - additionalShift, 0);
            // The singular key is used only when exactly one picture does not fit.
            string moreMessageKey = additionalCount == 1 ? "popup_picture_list_more_singular" : "popup_picture_list_more_plural";
            _additionalCounterTextMesh.Text = "+" + (picturesCount - _images.Length) + "\n" + LocalizationManager.Instance.Get(moreMessageKey) + "\n...";
        }

        private PictureListPopupData PopupData => (PictureListPopupData)Data;
    }
}
