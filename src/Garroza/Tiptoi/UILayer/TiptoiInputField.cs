/*
 * Caret styling for a TextMesh Pro input field: StyleCaret sets the caret width, stretches it
 * vertically and shifts its top offset, finding the caret object through Caret.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;

namespace Garroza.Tiptoi.UILayer
{
    public class TiptoiInputField : TMPro.TMP_InputField
    {
        private GameObject _caret;

        public virtual void StyleCaret()
        {
            caretWidth = 2;
            Caret.transform.localScale = Caret.transform.localScale.CloneAndSetY(1.2f);

            var caretRt = Caret.GetComponent<RectTransform>();
            caretRt.offsetMax = caretRt.offsetMax.CloneAndSetY(4);
            caretRt.offsetMin = caretRt.offsetMin.CloneAndSetY(0);
        }

        public GameObject Caret
        {
            get
            {
                // Includes inactive children; returns the first selection caret found, or null
                // when there is none.
                var selectionCarets = transform.GetComponentsInChildren<TMPro.TMP_SelectionCaret>(true);
                foreach (var caret in selectionCarets)
                {
                    _caret = caret.gameObject;
                    return _caret;
                }
                return null;
            }
        }
    }
}
