using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a field of a component can be changed throughout an animation played with <c>Inflato.</c>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AnimatableAttribute : ColoredAttribute
    {
        /// <summary>
        /// Public because AnimatableRangedAttribute reuses it, which keeps both colours identical.
        /// Alpha is 1.
        /// </summary>
        public static readonly Color COLOR = new Color(1f, 128f/255f, 128f / 255f);

        public AnimatableAttribute(bool editable = true) : base(COLOR, editable) { }
    }
}
