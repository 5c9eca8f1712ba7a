/*
 * Shows one tag text in a box whose width follows the text.
 */
using UnityEngine;
using UnityEngine.UI;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;

namespace Garroza.Tiptoi.UILayer
{
    public class ProductDetailTagItem : UIElement
    {
        private const float HORIZONTAL_PADDING = 20;

        [InjectedComponent]
        [SerializeField]
        private TipToiTextMesh _tagTextMesh;

        public void SetTag(string tag)
        {
            _tagTextMesh.Text = tag;

            // The width is the text's preferred width plus 20 of padding; for example, text 40
            // wide gives a box 60 wide.
            RectTransform.sizeDelta = RectTransform.sizeDelta.CloneAndSetX(_tagTextMesh.PreferredWidth + HORIZONTAL_PADDING);
        }
    }
}
