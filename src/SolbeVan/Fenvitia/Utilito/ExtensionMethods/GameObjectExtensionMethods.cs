/*
 * Checks a GameObject for a component, and assigns a layer to an object and to every one of its
 * descendants.
 */
using UnityEngine;


namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
    public static class GameObjectExtensionMethods
    {
        public static bool HasComponent<TComponent>(this GameObject @this) where TComponent : Component
        {
            // Unity's overloaded null comparison also treats a destroyed component as missing.
            return @this.GetComponent<TComponent>() != null;
        }

        public static bool HasComponent(this GameObject @this, System.Type componentType)
        {
            return @this.GetComponent(componentType) != null;
        }

        public static void SetLayerRecursively(this GameObject @this, int layer)
        {
            @this.layer = layer;
            // Enumerating a Transform yields only its direct children, so deeper levels are
            // reached through the recursion.
            foreach (Transform child in @this.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }

    }
}
