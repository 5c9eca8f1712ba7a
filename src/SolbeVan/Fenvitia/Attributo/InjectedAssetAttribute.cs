using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a field of a component will be injected with an Asset captured in a tag. This information can be used for several tools e.g. when trying to download
    /// the Asset from its corresponding backend while publishing a play to the tag download service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class InjectedAssetAttribute : ColoredAttribute
    {
        /// <summary>
        /// Private, so unlike the Inline, Mockup and Animatable colours, other attributes cannot
        /// reuse it.
        /// </summary>
        private static readonly Color COLOR = new Color(1f, 170f/255f, 110f/255f);

        public InjectedAssetAttribute(bool editable = true) : base(COLOR, editable) { }
    }
}
