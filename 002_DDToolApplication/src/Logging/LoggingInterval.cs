/*
 * Converts each device family's logging-interval enum into a TimeSpan through extension methods,
 * one per enum type. Each method compares against its enum's named values in turn and returns the
 * matching duration built with the days, hours, minutes, seconds constructor. Values that are not
 * listed, including any future enum members, fall through to a zero TimeSpan, so callers receive
 * TimeSpan.Zero rather than an exception.
 */
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.Logging
{
	internal static class LoggingInterval
	{
		/// <summary>
		/// Example: _30Seconds builds TimeSpan(0, 0, 0, 30), which is 30 seconds; an unlisted value
		/// returns 00:00:00.
		/// </summary>
		internal static TimeSpan ToTimeSpan(this K7ddLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K7ddLoggingIntervals._5Seconds)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == K7ddLoggingIntervals._10Seconds)
			{
				return new TimeSpan(0, 0, 0, 10);
			}
			else if (loggingInterval == K7ddLoggingIntervals._30Seconds)
			{
				return new TimeSpan(0, 0, 0, 30);
			}
			else if (loggingInterval == K7ddLoggingIntervals._1Minutes)
			{
				return new TimeSpan(0, 0, 1, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		/// <summary>
		/// Example: _6Hours builds TimeSpan(0, 6, 0, 0), which is six hours, the longest interval
		/// this method produces.
		/// </summary>
		internal static TimeSpan ToTimeSpan(this K6pmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K6pmLoggingIntervals._1Minutes)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._10Minutes)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._30Minutes)
			{
				return new TimeSpan(0, 0, 30, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._1Hours)
			{
				return new TimeSpan(0, 1, 0, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._6Hours)
			{
				return new TimeSpan(0, 6, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		internal static TimeSpan ToTimeSpan(this K7geLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K7geLoggingIntervals._1Minutes)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._10Minutes)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._30Minutes)
			{
				return new TimeSpan(0, 0, 30, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._1Hours)
			{
				return new TimeSpan(0, 1, 0, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._6Hours)
			{
				return new TimeSpan(0, 6, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		/// <summary>
		/// Unlike the K7dd conversion, this mixes a 5-second step with minute and hour steps;
		/// _1Hours gives TimeSpan(0, 1, 0, 0).
		/// </summary>
		internal static TimeSpan ToTimeSpan(this K7tmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K7tmLoggingIntervals._5Seconds)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == K7tmLoggingIntervals._1Minutes)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K7tmLoggingIntervals._10Minutes)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K7tmLoggingIntervals._30Minutes)
			{
				return new TimeSpan(0, 0, 30, 0);
			}
			else if (loggingInterval == K7tmLoggingIntervals._1Hours)
			{
				return new TimeSpan(0, 1, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		/// <summary>
		/// Has no 30-minute step; _10Minutes gives TimeSpan(0, 0, 10, 0) and anything unlisted
		/// gives zero.
		/// </summary>
		internal static TimeSpan ToTimeSpan(this K6cmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K6cmLoggingIntervals._5Seconds)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == K6cmLoggingIntervals._1Minutes)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K6cmLoggingIntervals._10Minutes)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K6cmLoggingIntervals._1Hours)
			{
				return new TimeSpan(0, 1, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}
	
		internal static TimeSpan ToTimeSpan(this KmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == KmLoggingIntervals._5Seconds)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == KmLoggingIntervals._10Seconds)
			{
				return new TimeSpan(0, 0, 0, 10);
			}
			else if (loggingInterval == KmLoggingIntervals._30Seconds)
			{
				return new TimeSpan(0, 0, 0, 30);
			}
			else if (loggingInterval == KmLoggingIntervals._1Minutes)
			{
				return new TimeSpan(0, 0, 1, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}
	}
}
