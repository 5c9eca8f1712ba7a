using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a field of a component will be injected with a component at runtime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class InjectedComponentAttribute : ColoredAttribute
    {
        /// <summary>
        /// Private. Alpha is 1 because Color's three-argument constructor sets it.
        /// </summary>
        private static readonly Color COLOR = new Color(170.0f/255.0f,200f/255f,1f);

        public InjectedComponentAttribute(bool editable = true) : base(COLOR, editable) { }
    }
}
