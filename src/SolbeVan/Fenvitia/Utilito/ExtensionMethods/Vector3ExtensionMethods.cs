/*
 * Returns modified copies of a Vector3: dropping z to make a Vector2, or zeroing or replacing one
 * component. The struct passed in stays unchanged.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Utilito.ExtensionMethods
{
	public static class Vector3ExtensionMethods
	{
        /// <summary>
        /// Projects onto the xy plane, so (1, 2, 3) becomes (1, 2) and z is lost.
        /// </summary>
        public static Vector2 ToVector2(this Vector3 @this)
        {
            return new Vector2(@this.x, @this.y);
        }

        /// <summary>
        /// The same result as CloneAndSetX(v, 0f); the Y and Z variants follow the same pattern.
        /// </summary>
        public static Vector3 CloneAndZeroX(this Vector3 @this)
        {
            return new Vector3(0f, @this.y, @this.z);
        }

        public static Vector3 CloneAndZeroY(this Vector3 @this)
        {
            return new Vector3(@this.x, 0f, @this.z);
        }

        public static Vector3 CloneAndZeroZ(this Vector3 @this)
        {
            return new Vector3(@this.x, @this.y, 0f);
        }

        public static Vector3 CloneAndSetX(this Vector3 @this, float value)
        {
            return new Vector3(value, @this.y, @this.z);
        }

        public static Vector3 CloneAndSetY(this Vector3 @this, float value)
        {
            return new Vector3(@this.x, value, @this.z);
        }

        public static Vector3 CloneAndSetZ(this Vector3 @this, float value)
        {
            return new Vector3(@this.x, @this.y, value);
        }
    }
}
