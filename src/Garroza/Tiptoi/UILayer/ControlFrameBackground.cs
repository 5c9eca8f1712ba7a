using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Control frame background responsible for instantiating, waking and initializing its child elements
    /// with header and navigation bar (initialized in its prefab).
    /// </summary>
    public class ControlFrameBackground : MonoBehaviour
    {
        [InjectedAsset(true)] [SerializeField] private GameObject _headerBackgroundPrefab;

        [InjectedAsset(true)] [SerializeField] private GameObject _navigationBackgroundBarPrefab;

        private NavigationBarBackground _navigationBarBackground;

        /// <summary>
        /// Instantiates background components of the control frame
        /// </summary>
        public void InstantiateChildren()
        {
            // The navigation bar background is created before the header background, so it is
            // earlier in the sibling order and drawn beneath it.
            _navigationBarBackground =
                GameObjectUtils.InstantiateFromPrefabAndGetComponent<NavigationBarBackground>(_navigationBackgroundBarPrefab, transform,
                    false, "NavigationBarBackground");

            GameObjectUtils.InstantiateFromPrefab(_headerBackgroundPrefab, transform, false, "FrameHeaderBackground");
        }
        
        public void Wake()
        {
            WakeChildren();
        }

        /// <summary>
        /// Only the navigation bar background needs waking. The header background is only
        /// instantiated.
        /// </summary>
        public void WakeChildren()
        {
            _navigationBarBackground.Wake();
        }

        public NavigationBarBackground navigationBarBackground => _navigationBarBackground;
    }
}
