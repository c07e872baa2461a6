using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.Logging
{
	internal static class LoggingInterval
	{
		internal static TimeSpan ToTimeSpan(this K7ddLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K7ddLoggingIntervals._5Sec)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == K7ddLoggingIntervals._10Sec)
			{
				return new TimeSpan(0, 0, 0, 10);
			}
			else if (loggingInterval == K7ddLoggingIntervals._30Sec)
			{
				return new TimeSpan(0, 0, 0, 30);
			}
			else if (loggingInterval == K7ddLoggingIntervals._60Sec)
			{
				return new TimeSpan(0, 0, 1, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		internal static TimeSpan ToTimeSpan(this K6pmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K6pmLoggingIntervals._1Minute)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._10Minute)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._30Minute)
			{
				return new TimeSpan(0, 0, 30, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._1Hour)
			{
				return new TimeSpan(0, 1, 0, 0);
			}
			else if (loggingInterval == K6pmLoggingIntervals._6Hour)
			{
				return new TimeSpan(0, 6, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		internal static TimeSpan ToTimeSpan(this K7geLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K7geLoggingIntervals._1Minute)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._10Minute)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._30Minute)
			{
				return new TimeSpan(0, 0, 30, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._1Hour)
			{
				return new TimeSpan(0, 1, 0, 0);
			}
			else if (loggingInterval == K7geLoggingIntervals._6Hour)
			{
				return new TimeSpan(0, 6, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		internal static TimeSpan ToTimeSpan(this K7tmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K7tmLoggingIntervals._5Sec)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == K7tmLoggingIntervals._1Minute)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K7tmLoggingIntervals._10Minute)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K7tmLoggingIntervals._30Minute)
			{
				return new TimeSpan(0, 0, 30, 0);
			}
			else if (loggingInterval == K7tmLoggingIntervals._1Hour)
			{
				return new TimeSpan(0, 1, 0, 0);
			}

			return new TimeSpan(0, 0, 0, 0);
		}

		internal static TimeSpan ToTimeSpan(this K6cmLoggingIntervals loggingInterval)
		{
			if (loggingInterval == K6cmLoggingIntervals._5Sec)
			{
				return new TimeSpan(0, 0, 0, 5);
			}
			else if (loggingInterval == K6cmLoggingIntervals._1Minute)
			{
				return new TimeSpan(0, 0, 1, 0);
			}
			else if (loggingInterval == K6cmLoggingIntervals._10Minute)
			{
				return new TimeSpan(0, 0, 10, 0);
			}
			else if (loggingInterval == K6cmLoggingIntervals._1Hour)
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
