/*
 * A toggle button in the navigation bar. It remembers which kind it stands for and owns an icon
 * animator whose controller is chosen per kind. It mirrors the button's own animation triggers
 * onto that icon, and its label is read and written through the TipToiTextMesh.
 */
namespace Garroza.Tiptoi.UILayer
{
    using Garroza.Tiptoi.Common;
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito.Utils;
    using TMPro;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class NavigationBarButton : ToggleButton
    {
        public NavigationBarButtonKind Kind
        {
            get => _kind;
        }

        public Animator Animator
        {
            get => buttonAnimator;
        }

        public ForwardingButton Button
        {
            get => button;
            set => button = value;
        }

        public string Text
        {
            get => _textMesh.Text;
            set => _textMesh.Text = value;
        }
        
        [InjectedComponent(true)]
        [SerializeField]
        private Animator _iconAnimator;

        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _textMesh;

        private NavigationBarButtonKind _kind;

        public void Wake(NavigationBarButtonKind kind, RuntimeAnimatorController iconAnimatorController, OnToggleButtonClick onClickCallback)
        {
            _kind = kind;
            // The controller comes from NavigationBar's per-kind lookup and decides which icon
            // animations the triggers below can play.
            _iconAnimator.runtimeAnimatorController = iconAnimatorController;
            ToggleCallback = onClickCallback;
            base.Wake();
        }

        protected override string RecalculateAnimation(PointerEventData eventData, PointerClickData clickData)
        {
            var animTrigger = base.RecalculateAnimation(eventData, clickData);

            // An icon without a controller skips the trigger, but the computed trigger is still
            // returned to the caller.
            if (_iconAnimator.runtimeAnimatorController != null)
            {
                _iconAnimator.SetTrigger(animTrigger);
            }
            return animTrigger;
        }
    }
}
