/*
 * Row of page dots for the tutorial overlay: setting PageCount destroys the old dots and lays out
 * new ones centred in this rect, and setting CurrentPageIndex lights exactly one. Wake must run
 * first, as it creates the dot list and stores the click callback each new dot receives with its
 * index.
 */
using System;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class TutorialOverlayPaginator : UIElement
    {
        [InjectedAsset]
        [SerializeField] private GameObject     _dotPrefab;
        [Inline]
        [SerializeField] private float          _dotsDistance;
        private List<TutorialPaginatorDot>      _dots;
        private Action<int>                     _onDotClick;
        
        public void Wake(Action<int> onDotClick)
        {
            _dots = new List<TutorialPaginatorDot>();
            _onDotClick = onDotClick;
        }

        public void Clear()
        {
            while (_dots.Count > 0)
            {
                var dot = _dots[0];
                _dots.RemoveAt(0);
                dot = dot.DestroyGameObjectAndReturnNull();
            }
        }

        public int PageCount
        {
            set
            {
                // Negative counts become zero. Example with _dotsDistance 20 and three pages:
                // posOffset is 40, dots sit at -20, 0 and 20, and the width is set to 60; with
                // zero pages no dots are made and the width becomes 0.
                value = Mathf.Max(0, value);
                Clear();
                var posOffset = (value - 1) * _dotsDistance;
                for (int i = 0; i < value; i++)
                {
                    var dot = _dotPrefab.InstantiateFromPrefabAndGetComponent<TutorialPaginatorDot>(gameObject.transform, false, _dotPrefab.name + i);
                    dot.Wake(i, _onDotClick);
                    dot.IsOn = false;
                    dot.AnchoredPosition = new Vector2(-posOffset / 2 + i * _dotsDistance, 0);
                    _dots.Add(dot);
                }
                RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, posOffset + _dotsDistance);
            }
        }

        public int CurrentPageIndex
        {
            set
            {
                foreach (var dot in _dots)
                {
                    dot.IsOn = false;
                }
                _dots[value].IsOn = true;
            }
        }
    }
}
