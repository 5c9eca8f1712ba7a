/*
 * Shows progress by setting a fill rect's width to a fraction of the mask's width, which Wake
 * captures once.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class ImageMaskProgressbar : UIElement
    {
        [InjectedComponent]
        [SerializeField] private RectTransform _fillTransform;
        [InjectedComponent]
        [SerializeField] private RectTransform _maskTransform;

        private float _progress;
        private float _maxFillWidht;

        public void Wake()
        {
            _maxFillWidht = _maskTransform.rect.width;
        }

        public void SetProgress(float progress)
        {
            _progress = progress;
            // A progress of 0.5 with a 200-unit mask gives a 100-unit fill; values outside 0 to 1
            // pass through unchanged.
            _fillTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _progress * _maxFillWidht);
        }
    }
}
