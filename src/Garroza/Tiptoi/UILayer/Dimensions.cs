using UnityEngine;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// Width and height of a grid tile, in canvas units.
    /// </summary>
    public struct Dimensions {
        public float width;
        public float height;

        public Dimensions(float width, float height) {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Both sides rounded to whole units, so tiles land on whole pixels.
        /// </summary>
        public Dimensions Round() {
            return new Dimensions(Mathf.Round(width), Mathf.Round(height));
        }

        public Vector2 ToVector2() {
            return new Vector2(width, height);
        }
    }
}
