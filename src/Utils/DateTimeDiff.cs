/*
 * Returns whole days from start to end, truncated toward zero: 36 hours gives 1.
 */
using System;

namespace PeltaVio.Utils
{
    public class DateTimeDiff
    {
        public static int DiffDays(DateTime startTime, DateTime endTime)
        {
            TimeSpan ts = new TimeSpan(endTime.Ticks - startTime.Ticks);
            return ts.Days;
        }
    }
}
