/*
 * Gives static access to the scene's event system and extended input module after Wake has
 * registered this component as Instance; before that, Instance is null.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    public class TiptoiEventSystem : MonoBehaviour
    {
        [InjectedComponent(true), SerializeField] EventSystem _eventSystem;
        [InjectedComponent(true), SerializeField] StandaloneInputModuleExtension _inputModule;

        public EventSystem EventSystem => _eventSystem;
        public StandaloneInputModuleExtension InputModule => _inputModule;
        
        /// <summary>
        /// A Wake on another instance replaces the registered one.
        /// </summary>
        public void Wake()
        {
            DeclareAsSingleton();
        }
        void DeclareAsSingleton()
        {
            _instance = this;
        }

        static TiptoiEventSystem _instance;
        public static TiptoiEventSystem Instance => _instance;
    }
}
