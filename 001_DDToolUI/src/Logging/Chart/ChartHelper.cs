/*
 * Trims chart series to the most recent 1000 points and pairs sampled timestamps with their
 * values. GetValidData finds the earliest allowed time from the full timestamp list, then walks
 * the index list backwards, collecting pairs until one falls before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.UI.Logging.Chart
{
    /// <summary>
    /// 图表帮助工具类
    /// </summary>
    internal static class ChartHelper
    {
        /// <summary>
        /// 允许显示的数据点个数
        /// </summary>
        internal static readonly int limitedShownDataCount = 1000;

        /// <summary>
        /// 获取限制条件的数据集
        /// </summary>
        internal static ICollection<T>? GetLimitedData<T>(this IEnumerable<T>? source,
            bool needLimited)
        {
            if (source is null)
            {
                return null;
            }

            if (!needLimited)
            {
                return source.ToList();
            }

            // With 1500 items, TakeLast keeps items 500 to 1499; with fewer than 1000, all are
            // kept.
            return source.TakeLast(limitedShownDataCount).ToList();
        }

        /// <summary>
        /// 根据时间戳获取有效的时间集合和值集合
        /// </summary>
        internal static (ICollection<DateTime>? timeStamps, ICollection<T>? values) GetValidData<T>(
            IList<DateTime>? timeStamps, IEnumerable<int>? timeStampIndexes,
            IEnumerable<T>? values, bool needLimited)
        {
            if (timeStamps is null || timeStampIndexes is null
                || values is null || !timeStamps.Any() || !timeStampIndexes.Any()
                || !values.Any())
            {
                return (null, null);
            }

            DateTime validStarter;

            if (needLimited)
            {
                // The cutoff is the time of the first entry among the last 1000; with 1200
                // timestamps it is the time at position 200.
                validStarter = timeStamps.TakeLast(limitedShownDataCount).First();
            }
            else
            {
                validStarter = timeStamps.First();
            }

            // Indexes and values are read at the same position, so values needs at least as many
            // elements as timeStampIndexes.
            var timeStampIndex = timeStampIndexes.Count() - 1;
            var validTimes = new List<DateTime>();
            var validValues = new List<T>();

            while (true)
            {
                var index = timeStampIndexes.ElementAt(timeStampIndex);
                var validTimeStamp = timeStamps[index];

                // The walk stops at the first earlier timestamp, so anything before it in the
                // index list is never examined.
                if (validTimeStamp < validStarter)
                {
                    break;
                }

                validTimes.Add(validTimeStamp);
                validValues.Add(values.ElementAt(timeStampIndex));

                if (timeStampIndex <= 0)
                {
                    break;
                }

                timeStampIndex--;
            }

            // Pairs were gathered newest first, so reversing restores the input order.
            validTimes.Reverse();
            validValues.Reverse();

            return (validTimes, validValues);
        }
    }
}
