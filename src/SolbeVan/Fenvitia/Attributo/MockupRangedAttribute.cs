using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    /// <summary>
    /// An attribute that signalizes that a field of a component can be configured in the editor of Unity  in an earlier stage than tagged as declared via <c>InlineRangedAttribute</c>. Additionally declares a range restriction for the value of the field. This range can
    /// be used by tools as promised by the interface <c>IRangedAttribute</c> e.g. for displaying a slider according to the declared value range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited=true)]
    public sealed class MockupRangedAttribute : PropertyAttribute, IRangedAttribute, IColoredAttribute
    {
        /// <summary>
        /// Derives from PropertyAttribute, not ColoredAttribute, so code must find it through
        /// IColoredAttribute. Range and colour come from this delegate.
        /// </summary>
        private RangedAttributeImpl _rangedImpl;

        /// <summary>
        /// Bounds are stored as given, with no check that start is below end.
        /// </summary>
        public MockupRangedAttribute(float start, float end, bool editable = true)
        {
            _rangedImpl = new RangedAttributeImpl(start, end, MockupAttribute.COLOR, editable);
        }

        /// <summary>
        /// Without bounds the range is 0 to 1.
        /// </summary>
        public MockupRangedAttribute(bool editable = true)
        {
            _rangedImpl = new RangedAttributeImpl(0f, 1f, MockupAttribute.COLOR, editable);
        }

        public float Start
        {
            get
            {
                return _rangedImpl.Start;
            }
        }

        public float End
        {
            get
            {
                return _rangedImpl.End;
            }
        }

        public Color Color
        {
            get
            {
                return _rangedImpl.Color;
            }
        }

        public bool Editable
        {
            get
            {
                return _rangedImpl.Editable;
            }
        }
    }
}
