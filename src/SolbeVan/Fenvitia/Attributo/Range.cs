/*
 * Holds an inclusive start and end that Unity serializes. The setters and the
 * after-deserialization callback all run Validate, which raises end to start whenever end is
 * lower.
 */
using System;
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo
{
    [Serializable]
    public class Range<TValue> : ISerializationCallbackReceiver where TValue : IComparable
    {
        [Inline(true)]
        [SerializeField] private TValue _start;
        [Inline(true)]
        [SerializeField] private TValue _end;

        public void OnBeforeSerialize() { }

        public void OnAfterDeserialize()
        {
            Validate();
        }

        private void Validate()
        {
            // Only end ever moves: with End at 5, setting Start to 10 makes End 10 as well.
            if (_end.CompareTo(_start) < 0)
            {
                _end = _start;
            }
        }

        public bool Contains(TValue value)
        {
            // Both bounds count as inside, so a 2 to 5 range contains 2 and 5.
            return !(value.CompareTo(_start) < 0 || value.CompareTo(_end) > 0);
        }

        public TValue Start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
                Validate();
            }
        }

        public TValue End
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
                Validate();
            }
        }
    }
}
