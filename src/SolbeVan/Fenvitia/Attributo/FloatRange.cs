/*
 * A non-generic, serializable float Range with no members of its own.
 */
using System;

namespace SolbeVan.Fenvitia.Attributo
{
    [Serializable]
    public sealed class FloatRange : Range<float> {}
}
