/*
 * Holds a color and an editable flag, both set once at construction and exposed read-only; the
 * colored and ranged attribute classes keep one of these and forward to it.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    public class ColoredAttributeImpl : IColoredAttribute
    {
        private Color _color;
        private bool _editable;

        public ColoredAttributeImpl(Color color, bool editable = true)
        {
            _color = color;
            _editable = editable;
        }

        /// <summary>
        /// Byte channels from 0 to 255 are divided by 255 into Unity's 0 to 1 range, so 128 becomes
        /// about 0.502.
        /// </summary>
        public ColoredAttributeImpl(byte r, byte g, byte b, bool editable = true)
        {
            _color = new Color(r/255f, g/255f, b/255f);
            _editable = editable;
        }

        /// <summary>
        /// The three-channel Color constructor leaves alpha at 1.
        /// </summary>
        public ColoredAttributeImpl(float r, float g, float b, bool editable = true)
        {
            _color = new Color(r,g,b);
            _editable = editable;
        }
        public Color Color
        {
            get
            {
                return _color;
            }
        }

        public bool Editable
        {
            get
            {
                return _editable;
            }
        }
    }
}
