/*
 * A non-generic, serializable int Range with no members of its own.
 */
using System;

namespace SolbeVan.Fenvitia.Attributo
{
    [Serializable]
    public sealed class IntRange : Range<int> {}
}
