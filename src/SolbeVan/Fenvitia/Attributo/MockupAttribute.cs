using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a field of a component can be configured in the editor of Unity in an earlier stage than tagged as declared via <c>InlineAttribute</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class MockupAttribute : ColoredAttribute
    {
        /// <summary>
        /// Public so MockupRangedAttribute shares it. Blue is zero and alpha 1.
        /// </summary>
        public static readonly Color COLOR = new Color(130f / 255f, 120f/255f, 0f);

        public MockupAttribute(bool editable = true) : base(COLOR, editable) { }
    }
}
