/*
 * Forwards pointer-up events on this object to the assigned DropdownSearchbar, passing the event
 * data unchanged.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSearchbarMember : MonoBehaviour, IPointerUpHandler
    {
        [InjectedComponent(true)] [SerializeField] public DropdownSearchbar searchbar;

        public void OnPointerUp(PointerEventData eventData)
        {
            searchbar.OnOverMemberPointerUpEvent(eventData);
        }
    }
}
