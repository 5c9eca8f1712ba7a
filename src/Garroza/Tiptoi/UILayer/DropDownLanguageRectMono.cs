/*
 * Keeps the container's Active flag tied to the dropdown's state: it is active while expanding or
 * expanded, and inactive once retracted.
 */
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropDownLanguageRectMono : DropdownRectMonobehaviour
    {
        public override void Expand(bool animate = true)
        {
            // Activated before the base expansion so the container is visible while it opens. The
            // animate argument is ignored and true is always passed on.
            Active = true;
            base.Expand(true);
        }

        protected override void SetExpanded()
        {
            base.SetExpanded();
            Active = true;
        }

        protected override void SetRetracted()
        {
            base.SetRetracted();
            Active = false;
        }
    }
}
