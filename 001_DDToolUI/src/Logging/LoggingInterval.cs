/*
 * Converts each device model's logging-interval enum value into a TimeSpan, with one extension
 * method per enum type, so callers can write interval.ToTimeSpan() for any model. Each method
 * checks the known members in turn. A value that matches none of them gives a zero TimeSpan
 * instead of an exception.
 */
using System;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.UI.Logging
{
    internal static class LoggingInterval
    {
        /// <summary>
        /// Covers 5 s, 10 s, 30 s and one minute. For example, TenSeconds gives 00:00:10.
        /// </summary>
        internal static System.TimeSpan ToTimeSpan(this K7ddLoggingIntervals loggingInterval)
        {
            if (loggingInterval == K7ddLoggingIntervals._5Seconds) return System.TimeSpan.FromSeconds(5);
            if (loggingInterval == K7ddLoggingIntervals._10Seconds) return System.TimeSpan.FromSeconds(10);
            if (loggingInterval == K7ddLoggingIntervals._30Seconds) return System.TimeSpan.FromSeconds(30);
            if (loggingInterval == K7ddLoggingIntervals._1Minutes) return System.TimeSpan.FromMinutes(1);
            // Any other value, such as an integer cast to the enum, falls through to
            // TimeSpan.Zero. Callers must treat zero as "no known interval", because it is never a
            // real setting.
            return System.TimeSpan.FromSeconds(0);
        }
        /// <summary>
        /// Runs from one minute up to six hours. For example, SixHour gives 06:00:00, which is
        /// 21,600 seconds.
        /// </summary>
        internal static System.TimeSpan ToTimeSpan(this K6pmLoggingIntervals loggingInterval)
        {
            if (loggingInterval == K6pmLoggingIntervals._1Minutes) return System.TimeSpan.FromMinutes(1);
            if (loggingInterval == K6pmLoggingIntervals._10Minutes) return System.TimeSpan.FromMinutes(10);
            if (loggingInterval == K6pmLoggingIntervals._30Minutes) return System.TimeSpan.FromMinutes(30);
            if (loggingInterval == K6pmLoggingIntervals._1Hours) return System.TimeSpan.FromHours(1);
            if (loggingInterval == K6pmLoggingIntervals._6Hours) return System.TimeSpan.FromHours(6);
            return System.TimeSpan.FromSeconds(0);
        }
        /// <summary>
        /// Has the same five steps as the K6pm version but needs its own overload, because each
        /// model has a separate enum type.
        /// </summary>
        internal static System.TimeSpan ToTimeSpan(this K7geLoggingIntervals loggingInterval)
        {
            if (loggingInterval == K7geLoggingIntervals._1Minutes) return System.TimeSpan.FromMinutes(1);
            if (loggingInterval == K7geLoggingIntervals._10Minutes) return System.TimeSpan.FromMinutes(10);
            if (loggingInterval == K7geLoggingIntervals._30Minutes) return System.TimeSpan.FromMinutes(30);
            if (loggingInterval == K7geLoggingIntervals._1Hours) return System.TimeSpan.FromHours(1);
            if (loggingInterval == K7geLoggingIntervals._6Hours) return System.TimeSpan.FromHours(6);
            return System.TimeSpan.FromSeconds(0);
        }
        /// <summary>
        /// Mixes ranges: FiveSeconds, then OneMinute up to OneHour. It has no ten- or thirty-second
        /// step, so those names are not members here.
        /// </summary>
        internal static System.TimeSpan ToTimeSpan(this K7tmLoggingIntervals loggingInterval)
        {
            if (loggingInterval == K7tmLoggingIntervals._5Seconds) return System.TimeSpan.FromSeconds(5);
            if (loggingInterval == K7tmLoggingIntervals._1Minutes) return System.TimeSpan.FromMinutes(1);
            if (loggingInterval == K7tmLoggingIntervals._10Minutes) return System.TimeSpan.FromMinutes(10);
            if (loggingInterval == K7tmLoggingIntervals._30Minutes) return System.TimeSpan.FromMinutes(30);
            if (loggingInterval == K7tmLoggingIntervals._1Hours) return System.TimeSpan.FromHours(1);
            return System.TimeSpan.FromSeconds(0);
        }
        /// <summary>
        /// Has four steps: 5 s, 1 min, 10 min and 1 h. There is no thirty-minute step, unlike the
        /// K7tm and K6pm versions.
        /// </summary>
        internal static System.TimeSpan ToTimeSpan(this K6cmLoggingIntervals loggingInterval)
        {
            if (loggingInterval == K6cmLoggingIntervals._5Seconds) return System.TimeSpan.FromSeconds(5);
            if (loggingInterval == K6cmLoggingIntervals._1Minutes) return System.TimeSpan.FromMinutes(1);
            if (loggingInterval == K6cmLoggingIntervals._10Minutes) return System.TimeSpan.FromMinutes(10);
            if (loggingInterval == K6cmLoggingIntervals._1Hours) return System.TimeSpan.FromHours(1);
            return System.TimeSpan.FromSeconds(0);
        }
        internal static System.TimeSpan ToTimeSpan(this KmLoggingIntervals loggingInterval)
        {
            // Uses a switch instead of an if chain, but the result is the same: matched members
            // map to fixed spans and the default branch returns zero.
            switch (loggingInterval)
            {
                case KmLoggingIntervals._5Seconds: return System.TimeSpan.FromSeconds(5);
                case KmLoggingIntervals._10Seconds: return System.TimeSpan.FromSeconds(10);
                case KmLoggingIntervals._30Seconds: return System.TimeSpan.FromSeconds(30);
                case KmLoggingIntervals._1Minutes: return System.TimeSpan.FromMinutes(1);
                default: return System.TimeSpan.FromSeconds(0);
            }
        }
    }
}
