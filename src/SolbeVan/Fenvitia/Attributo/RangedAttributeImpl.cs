/*
 * Stores a float start and end, and forwards Color and Editable to an inner ColoredAttributeImpl;
 * the Animatable, Inline and Mockup ranged attributes each wrap one of these.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    public class RangedAttributeImpl : IRangedAttribute, IColoredAttribute
    {
        private float _start;
        private float _end;

        private ColoredAttributeImpl _coloredImpl;

        /// <summary>
        /// Bounds are kept as given, with no ordering check, and editable defaults to false here,
        /// unlike in ColoredAttributeImpl.
        /// </summary>
        public RangedAttributeImpl(float start, float end, Color color, bool editable=false)
        {
            _start = start;
            _end = end;
            _coloredImpl = new ColoredAttributeImpl(color, editable);
        }

        public float Start
        {
            get
            {
                return _start;
            }
        }

        public float End
        {
            get
            {
                return _end;
            }
        }

        public Color Color
        {
            get
            {
                return _coloredImpl.Color;
            }
        }

        public bool Editable
        {
            get
            {
                return _coloredImpl.Editable;
            }
        }
    }
}
