/*
 * Each method returns a copy of a Color with one channel replaced; Color is a struct, so the
 * caller's value stays unchanged. For example, c.CloneAndSetA(0.5f) keeps c's r, g and b and sets
 * alpha to 0.5.
 */
using UnityEngine;


namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
    public static class ColorExtensionMethods
    {
        public static Color CloneAndSetR(this Color @this, float r)
        {
            return new Color(r, @this.g, @this.b, @this.a);
        }

        public static Color CloneAndSetG(this Color @this, float g)
        {
            return new Color(@this.r, g, @this.b, @this.a);
        }

        public static Color CloneAndSetB(this Color @this, float b)
        {
            return new Color(@this.r, @this.g, b, @this.a);
        }

        public static Color CloneAndSetA(this Color @this, float a)
        {
            return new Color(@this.r, @this.g, @this.b, a);
        }
    }
}
