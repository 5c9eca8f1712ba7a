using UnityEngine;

namespace SolbeVan.Fenvitia.Utilito.Utils
{
    /// <summary>
    /// Instantiates prefabs under a parent, named and active, the way the UI builds itself.
    /// </summary>
    public static class GameObjectUtils
    {
        /// <summary>
        /// The instance keeps its local layout under the parent and is active, so its Awake has run
        /// when this returns (unless the parent is inactive). It is named name, or the prefab's name
        /// with usePrototypeName, or "(Clone)"-suffixed as Unity names it when neither is given.
        /// </summary>
        public static GameObject InstantiateFromPrefab(GameObject prefab, Transform parent = null, bool usePrototypeName = false, string name = null)
        {
            GameObject instance = Object.Instantiate(prefab, parent, false);
            if (usePrototypeName)
            {
                instance.name = prefab.name;
            }
            else if (name != null)
            {
                instance.name = name;
            }

            instance.SetActive(true);
            return instance;
        }

        /// <summary>
        /// Returns the T on the instance's root object, or null when it has none.
        /// </summary>
        public static T InstantiateFromPrefabAndGetComponent<T>(this GameObject prefab, Transform parent = null, bool usePrototypeName = false, string name = null) where T : Component
        {
            return InstantiateFromPrefab(prefab, parent, usePrototypeName, name).GetComponent<T>();
        }

        /// <summary>
        /// Destroys the component's whole GameObject; assign the result to clear the reference.
        /// </summary>
        public static T DestroyGameObjectAndReturnNull<T>(this T component) where T : Component
        {
            Object.Destroy(component.gameObject);
            return null;
        }
    }
}
