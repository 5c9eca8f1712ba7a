/*
 * One clickable paginator dot that reports its own index to the callback given in Wake and shows
 * or hides its indicator object through the write-only IsOn.
 */
using System;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class TutorialPaginatorDot : UIElement
    {
        [InjectedComponent]
        [SerializeField] private GameObject _onIndicator;
        [InjectedComponent]
        [SpaceAttribute]
        [SerializeField] private ForwardingButton _button;
        private int         _index;
        private Action<int> _onClick;
        
        public void Wake(int index, Action<int> onClick)
        {
            _index = index;
            _onClick = onClick;
            // Wake must run before any click, as OnClick invokes the stored callback.
            _button.PointerClickCallback = OnClick;
        }

        private void OnClick(PointerEventData data)
        {
            _onClick.Invoke(_index);
        }

        public bool IsOn
        {
            set => _onIndicator.SetActive(value);
        }
    }
}
