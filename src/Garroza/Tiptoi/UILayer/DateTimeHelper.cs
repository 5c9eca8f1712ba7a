/*
 * Converts between DateTime and milliseconds since 1970-01-01; the cast truncates sub-millisecond
 * parts, so a round trip can lose precision.
 */
using System;

namespace Garroza.Tiptoi.UILayer
{
    public class DateTimeHelper
    {
        public static DateTime epochStart = new DateTime(1970, 1, 1);
        
        public static long ToEpochMillis(DateTime date)
        {
            return (long)(date - epochStart).TotalMilliseconds;
        }

        public static DateTime FromEpochMillis(long millis)
        {
            return epochStart.AddMilliseconds(millis);
        }
    }
}
