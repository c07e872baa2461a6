/*
 * Finds the first position in a sequence of DateTime values whose date, hour, minute and second
 * match a target. Milliseconds are compared as well when the chosen accuracy asks for them. Finer
 * ticks are never compared. The result is -1 when nothing matches or the sequence is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Application.Common.ExtensionMethod
{
    internal static class DateTimeHelper
    {
        /// <summary>
        /// Selects the finest unit that IndexOfSameDateTime compares.
        /// </summary>
        internal enum TimeAccuracy
        {
            Second,
            MilliSecond,
        }

        /// <summary>
        /// ターゲットのDateTimeがリストの何番目かにあるか取得する。
        /// </summary>
        /// <param name="dateTimes"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        internal static int IndexOfSameDateTime(this IEnumerable<DateTime> dateTimes, DateTime target, TimeAccuracy timeAccuracy = TimeAccuracy.Second)
        {
            if (dateTimes == null)
            {
                return -1;
            }
            // The sequence is read by position through Count() and ElementAt() on every pass
            // instead of being enumerated once.
            for (int index = 0; index < dateTimes.Count(); index++)
            {
                //日にち合致しているかどうかテストする
                if (dateTimes.ElementAt(index).Date != target.Date)
                {
                    continue;
                }
                if (dateTimes.ElementAt(index).Hour != target.Hour)
                {
                    continue;
                }
                if (dateTimes.ElementAt(index).Minute != target.Minute)
                {
                    continue;
                }
                if (dateTimes.ElementAt(index).Second != target.Second)
                {
                    continue;
                }
                // With Second accuracy, 10:00:05.900 matches a target of 10:00:05.100 because the
                // milliseconds are ignored.
                if (timeAccuracy == TimeAccuracy.Second)
                {
                    return index;
                }
                if (timeAccuracy == TimeAccuracy.MilliSecond)
                {
                    // With MilliSecond accuracy those same two values do not match, and the search
                    // moves on to the next element.
                    if (dateTimes.ElementAt(index).Millisecond != target.Millisecond)
                    {
                        continue;
                    }
                    return index;
                }
            }
            return -1;
        }
    }
}
