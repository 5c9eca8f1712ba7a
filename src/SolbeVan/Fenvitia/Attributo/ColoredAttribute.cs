using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a Component/Property can be visualized in a graph at design time with the purpose of analysing dependencies graphically. Declares a edge color that should
    /// be used by the graph visualization to highlight this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ColoredAttribute : PropertyAttribute, IColoredAttribute
    {
        /// <summary>
        /// Colour and editability live in this delegate, which the ranged attributes also build on.
        /// </summary>
        private ColoredAttributeImpl _impl;

        public ColoredAttribute(Color color, bool editable = true)
        {
            _impl = new ColoredAttributeImpl(color, editable);
        }

        /// <summary>
        /// Channels range from 0 to 255 and are scaled to 0–1. Alpha is 1.
        /// </summary>
        public ColoredAttribute(byte r, byte g, byte b, bool editable = true)
        {
            _impl = new ColoredAttributeImpl(r, g, b, editable);
        }

        /// <summary>
        /// Channels are already in 0–1. Alpha is 1.
        /// </summary>
        public ColoredAttribute(float r, float g, float b, bool editable = true)
        {
            _impl = new ColoredAttributeImpl(r, g, b, editable);
        }

        public Color Color
        {
            get
            {
                return _impl.Color;
            }
        }

        public bool Editable
        {
            get
            {
                return _impl.Editable;
            }
        }
    }
}
