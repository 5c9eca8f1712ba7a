/*
 * Grid tile with one delete button for recordings. Wake stores a callback, and the button's click
 * forwards to it. Localize sets the button text. Hover elements show on pointer enter and hide on
 * exit, when the tile is returned unused, or when a display update finds it is not under the
 * latest pointer.
 */
using SolbeVan.Fenvitia.Attributo;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DeleteRecordingsItem : GridLayouterItem, IPointerEnterHandler, IPointerExitHandler
    {
        [InjectedComponent]
        [SerializeField]
        private GameObject _hoverElements;
        [InjectedComponent]
        [SerializeField]
        private Button _deleteButton;
        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _deleteButtonTextMesh;

        #region Private Members
        private Action _onDeleteInputCallback;

        public void Wake(Action OnDeleteRecordingsInputCallback)
        {
            _onDeleteInputCallback = OnDeleteRecordingsInputCallback;

            // Starts hidden so the hover elements appear only after a pointer enters.
            HoverElementsActive = false;

            _deleteButton.onClick.AddListener(OnDeleteButtonClick);
        }

        public void Localize()
        {
            _deleteButtonTextMesh.Text = Localizer.Get("pen_screen_delete_all_recordings_button");
        }

        protected override void UpdateDisplay()
        {
            // Recomputes hover state from the input module's latest pointer data, so a refresh
            // while the pointer stays over the tile keeps the elements showing.
            HoverElementsActive = gameObject.activeSelf && TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData().hovered.Contains(gameObject);
        }

        public override void OnUnused()
        {
            base.OnUnused();
            // Hides hover elements when the tile leaves use, even if the pointer is still over it.
            OnPointerExit(TiptoiEventSystem.Instance.InputModule.GetLatestPointerEventData());
        }

        public void OnPointerEnter(PointerEventData data)
        {
            HoverElementsActive = true;
        }

        public void OnPointerExit(PointerEventData data)
        {
            HoverElementsActive = false;
        }

        private void OnDeleteButtonClick()
        {
            _onDeleteInputCallback.Invoke();
        }
        #endregion

        #region Properties
        private bool HoverElementsActive { set { _hoverElements.SetActive(value); } }
        #endregion
    }
}
