/*
 * Sizes two rollout rects, one above and one below the selected navigation button, so the
 * background leaves a gap at that button's slot. NavigationBar passes the button's anchored y
 * through INavigationBarBackground. After Wake, each window resize recomputes both pieces from the
 * top piece's current height.
 */
using SolbeVan.Fenvitia.Attributo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class NavigationBarBackground : MonoBehaviour, INavigationBarBackground
    {

        [InjectedComponent(true)]
        [SerializeField]
        private RectTransform _rolloutTopRect;

        [InjectedComponent(true)]
        [SerializeField]
        private RectTransform _rolloutBotRect;

        [InjectedComponent(true)]
        [SerializeField]
        private Image _rolloutTop;

        [InjectedComponent(true)]
        [SerializeField]
        private Image _rolloutBot;

        private const int FRAME_NAVIGATION_BUTTON_HEIGHT = 90;
        private const int ROLLOUT_PADDING = 10;

        public void Wake()
        {
            UserInterfaceController.OnWindowResized += AdjustBotRolloutRelativeToTop;
        }

        private void AdjustBotRolloutRelativeToTop()
        {
            var currentTopRollHeight = GetRectTransformHeight(_rolloutTopRect);
            // Undoes the padding that AdjustRolloutToActiveButton adds and so recovers the
            // button's y; a zero height means the top slot, where no padding was added.
            currentTopRollHeight = currentTopRollHeight == 0 ? currentTopRollHeight : currentTopRollHeight - ROLLOUT_PADDING;
            AdjustRolloutToActiveButton(currentTopRollHeight);
        }

        public void AdjustRolloutToActiveButton(float buttonAnchoredPosY)
        {
            // Anchored positions below the top are negative, so the magnitude is used as the
            // distance from the top.
            buttonAnchoredPosY = Mathf.Abs(buttonAnchoredPosY);

            float newTopRolloutHeight = Mathf.Max(0, buttonAnchoredPosY + (buttonAnchoredPosY == 0 ? 0 : ROLLOUT_PADDING));
            var thisRectHeight = (float)(transform as RectTransform).rect.height;
            // Example: a button at y = -180 in a 600 high bar gives a top height of 190 and a
            // bottom height of 600 - 180 - 90 + 10 = 340; at y = 0 the top height is 0.
            float newBotRolloutHeight = Mathf.Max(0f, thisRectHeight - buttonAnchoredPosY - FRAME_NAVIGATION_BUTTON_HEIGHT + ROLLOUT_PADDING);

            SetRectTransformHeight(_rolloutTopRect, newTopRolloutHeight);
            SetRectTransformHeight(_rolloutBotRect, newBotRolloutHeight);
        }

        private float GetRectTransformHeight(RectTransform rectTrans)
        {
            return rectTrans.sizeDelta.y;
        }

        private void SetRectTransformHeight(RectTransform rectTrans, float height)
        {
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, height);
        }
    }
}
