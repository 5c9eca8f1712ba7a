/*
 * A MonoBehaviour component that adds no fields or behaviour of its own.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class AccountWidgetMember : MonoBehaviour
    {
    }
}
