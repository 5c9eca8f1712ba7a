/*
 * Popup that shows the shared headline and message and, on each Show, replays the loader
 * Animator's "Loading" state from its beginning.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class BusyPopup : Popup
    {
        [SerializeField]
        [InjectedComponent]
        private Animator _loaderAnimator;

        private const string LOADING_ANIMATION_STATE = "Loading";

        public override void Show(PopupData data)
        {
            base.Show(data);

            if (_loaderAnimator.isActiveAndEnabled)
            {
                // Layer -1 plays the first state with this name on any layer, and normalized time
                // 0 restarts it rather than resuming where it stopped.
                _loaderAnimator.Play(LOADING_ANIMATION_STATE, -1, 0f);
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
