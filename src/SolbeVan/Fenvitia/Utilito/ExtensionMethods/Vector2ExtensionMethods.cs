/*
 * Converts a Vector2 to a Vector3 with z set to 0, and returns copies with x or y replaced; the
 * struct passed in is not altered.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
	public static class Vector2ExtensionMethods
	{
        public static Vector3 ToVector3(this Vector2 @this)
        {
            return new Vector3(@this.x, @this.y, 0);
        }

        public static Vector2 CloneAndSetX(this Vector2 @this, float x)
        {
            return new Vector2(x, @this.y);
        }

        public static Vector2 CloneAndSetY(this Vector2 @this, float y)
        {
            return new Vector2(@this.x, y);
        }
    }
}
