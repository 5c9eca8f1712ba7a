/*
 * Plain data fields for one product: id, file name, version string and language.
 */
using Garroza.Tiptoi.Common;
using UnityEngine;

namespace Garroza.Tiptoi.PenAccess
{
    public class ProductInfo
    {
        public int id;
        public string filename;
        public string version;
        public Language language;
    }
}
