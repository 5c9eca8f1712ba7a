using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a field of a component can be configured in the editor of Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited=true)]
    public sealed class InlineAttribute : ColoredAttribute
    {
        /// <summary>
        /// White. Public because InlineRangedAttribute reuses it.
        /// </summary>
        public static readonly Color COLOR = new Color(1f, 1f, 1f);

        public InlineAttribute(bool editable = true) : base(COLOR, editable) { }
    }
}
