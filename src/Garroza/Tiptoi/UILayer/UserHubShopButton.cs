/*
 * Shows the number of items in the cart as a badge on the shop button, with the badge hidden while
 * the cart is empty.
 */
using SolbeVan.Fenvitia.Attributo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer {
    public class UserHubShopButton : UserHubRegionButton {
        [InjectedComponent(true)][SerializeField] private GameObject _cartCounter;
        [Inline(true)][SerializeField]            private float _numbersFontSize;
        [Inline(true)][SerializeField]            private float _plusFontSize;

        private TextMeshProUGUI _cartCounterTextMesh;

        //
        // Callbacks
        //
        
        public override void Wake() {
            base.Wake();
            _cartCounterTextMesh = _cartCounter.GetComponentInChildren<TextMeshProUGUI>();
            // Starts at zero, which hides the badge until a count is set.
            CartItemCount = 0;
        }
        

        //
        // Public Interface
        //
        
        public int CartItemCount {
            set { 
                // Counts 0 to 9 show the digit in the numbers font size; 10 or more, for example
                // 12, show "+" in the plus font size.
                if (value < 10) {
                    _cartCounterTextMesh.text = value.ToString();
                    _cartCounterTextMesh.fontSize = _numbersFontSize;
                }
                else {
                    _cartCounterTextMesh.text = "+";
                    _cartCounterTextMesh.fontSize = _plusFontSize;
                }

                // Counts of zero or less hide the badge.
                _cartCounter.SetActive(value > 0);
            }
        }
    }
}
