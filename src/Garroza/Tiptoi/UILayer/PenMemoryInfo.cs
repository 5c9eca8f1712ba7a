/*
 * Takes a snapshot of a pen's free and used space in megabytes and derives gigabyte values by
 * dividing by 1024.
 */
#region

using Garroza.Tiptoi.BusinessLayer;
using SolbeVan.Fenvitia.Utilito.Utils;

#endregion

namespace Garroza.Tiptoi.UILayer
{
    public struct PenMemoryInfo
    {
        readonly int FreeSpaceMb;
        readonly int UsedSpaceMb;
        const int MB_PER_GB = 1024;

        public PenMemoryInfo(Pen pen)
        {
            FreeSpaceMb = pen.FreeSpace;
            UsedSpaceMb = pen.UsedSpace;
        }

        private int TotalSpaceMb => FreeSpaceMb + UsedSpaceMb;

        private float FreeSpaceGb => FreeSpaceMb / 1024f;

        public float UsedSpaceGb => UsedSpaceMb / 1024f;

        public float TotalSpaceGb => TotalSpaceMb / 1024f;

        /// <summary>
        /// Rounded to two digits and formatted with the invariant culture, so the decimal point
        /// does not depend on locale. Example: 1536 MB free is 1.5 GB.
        /// </summary>
        public string FreeSpaceStringGb => MathematicsUtils.RoundToDigits(FreeSpaceGb, 2)
                                                           .ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
