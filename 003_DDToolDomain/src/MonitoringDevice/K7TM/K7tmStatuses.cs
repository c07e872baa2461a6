/*
 * Keeps the status history of one K7TM device as one device-wide list plus, for each channel,
 * lists of measurement, monitoring and alarm statuses, and turns any one status flag into a series
 * of numbers. The constructor creates one inner list per channel, so per-channel entries can only
 * be added by channel position after construction with the right channel count. GetValues maps a
 * status key, such as those given by the GetStatusDetailNames methods of the measurement and
 * monitoring status types, to a 0/1 series and a matching series of time stamp indexes.
 * GetChannelExpression builds a label that puts the channel number before a detail name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// Represents the K7tmStatuses type.
    /// </summary>
    [DataContract(Namespace = "")]
    public class K7tmStatuses
    {
        /// <summary>
        /// Prefix placed before the channel number in labels built by GetChannelExpression.
        /// </summary>
        private static readonly string channelText = "CH";

        /// <summary>
        /// Gets or sets the lists of device statuses.
        /// </summary>
        public List<K7tmDeviceStatus> DeviceStatuses { get; set; } = new List<K7tmDeviceStatus>();

        /// <summary>
        /// Gets or sets the lists of measurement statuses.
        /// </summary>
        public List<List<K7tmMeasureStatus>> MeasureStatuses { get; set; } = new List<List<K7tmMeasureStatus>>();

        /// <summary>
        /// Gets or sets the lists of monitoring statuses.
        /// </summary>
        public List<List<K7tmMonitoringStatus>> MonitoringStatuses { get; set; } = new List<List<K7tmMonitoringStatus>>();

        /// <summary>
        /// Gets or sets the lists of alarm statues.
        /// </summary>
        public List<List<K7tmAlarmStatus>> AlarmStatus { get; set; } = new List<List<K7tmAlarmStatus>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="K7tmStatuses" /> class.
        /// </summary>
        /// <param name="maxCH">The maxCH.</param>
        public K7tmStatuses(int? maxCH)
        {
            // The outer lists are replaced here so that each holds exactly one empty inner list
            // per channel; DeviceStatuses keeps its initial empty list because it is not split by
            // channel.
            MeasureStatuses = new List<List<K7tmMeasureStatus>>();
            MonitoringStatuses = new List<List<K7tmMonitoringStatus>>();
            AlarmStatus = new List<List<K7tmAlarmStatus>>();
            // maxCH is nullable: when it is null the comparison i < maxCH is false, so no channel
            // lists are created, the same as for zero or a negative count. With maxCH = 4 each
            // outer list gets four inner lists, at positions 0 to 3.
            for (int i = 0; i < maxCH; i++)
            {
                MeasureStatuses.Add(new List<K7tmMeasureStatus>());
                MonitoringStatuses.Add(new List<K7tmMonitoringStatus>());
                AlarmStatus.Add(new List<K7tmAlarmStatus>());
            }
        }

        /// <summary>
        /// Gets the channel expression.
        /// </summary>
        /// <param name="statusDetailName">The status detail name.</param>
        /// <param name="channelNumber">The channel number.</param>
        public static string GetChannelExpression(string statusDetailName, int channelNumber)
        {
            // For example, ("StabilizedState", 2) gives "CH2 StabilizedState"; the number is used
            // as passed, with no shift between zero-based and one-based.
            return $"{channelText}{channelNumber} {statusDetailName}";
        }

        /// <summary>
        /// Gets the specified status name values.
        /// </summary>
        /// <param name="statusKey">The status Key.</param>
        /// <param name="channelIndex">The channel index.</param>
        public (IEnumerable<int> values, IEnumerable<int> timeStampIndexes) GetValues(string statusKey, int channelIndex)
        {
            // A null key yields two empty sequences rather than an exception.
            if (statusKey is null)
            {
                return (new List<int>(), new List<int>());
            }

            // Device-wide keys are checked first and read DeviceStatuses, so channelIndex is
            // ignored for them and they return an empty time stamp sequence. Each status becomes 1
            // when its flag is set and 0 otherwise.
            if (statusKey == "HeaterDeteriorationAlarmWarning")
            {
                return (DeviceStatuses.Select(s => s.HeaterDeteriorationAlarmWarning ? 1 : 0), new List<int>());
            }

            if (statusKey == "HeaterDeteriorationAlarmCritical")
            {
                return (DeviceStatuses.Select(s => s.HeaterDeteriorationAlarmCritical ? 1 : 0), new List<int>());
            }

            if (statusKey == "LastResistanceValueChangeRateAlarm")
            {
                return (DeviceStatuses.Select(s => s.LastResistanceValueChangeRateAlarm ? 1 : 0), new List<int>());
            }

            if (statusKey == "HeaterBurnoutAlarm")
            {
                return (DeviceStatuses.Select(s => s.HeaterBurnoutAlarm ? 1 : 0), new List<int>());
            }

            if (statusKey == "Operation")
            {
                return (DeviceStatuses.Select(s => s.IsOnOperation ? 1 : 0), new List<int>());
            }

            if (statusKey == "OperationStop")
            {
                return (DeviceStatuses.Select(s => s.IsOnOperationStopped ? 1 : 0), new List<int>());
            }

            if (statusKey == "DeviceError")
            {
                return (DeviceStatuses.Select(s => s.IsDeviceError ? 1 : 0), new List<int>());
            }

            if (statusKey == "RunningTimeMeasurementError")
            {
                return (DeviceStatuses.Select(s => s.IsRunningTimeMeasurementError ? 1 : 0), new List<int>());
            }

            if (statusKey == "RunningTime")
            {
                return (DeviceStatuses.Select(s => s.RunningTime ? 1 : 0), new List<int>());
            }

            // channelIndex is one-based: channel 1 reads inner list 0. The list indexer runs when
            // the tuple is built, so for any per-channel key a channelIndex of 0 or above the
            // channel count given to the constructor throws ArgumentOutOfRangeException.
            var index = channelIndex - 1;
            // The monitoring keys match those listed by K7tmMonitoringStatus.GetStatusDetailNames;
            // note that the key "InputPresent" reads the IsInputPresent flag.
            if (statusKey == "ReferenceResistanceValueEvaluationState")
            {
                // Both sequences come from the same list in the same order, so the nth value pairs
                // with the nth time stamp index; Select is deferred, so they reflect the list as
                // it is when enumerated, not when GetValues is called.
                return (MonitoringStatuses[index].Select(s => s.ReferenceResistanceValueEvaluationState ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ReferenceResistanceValueRegistrationSucceeded")
            {
                return (MonitoringStatuses[index].Select(s => s.IsReferenceResistanceValueRegistrationSucceeded ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ReferenceResistanceValueTemporarilyRegistered")
            {
                return (MonitoringStatuses[index].Select(s => s.IsReferenceResistanceValueTemporarilyRegistered ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ReferenceResistanceValueRegistered")
            {
                return (MonitoringStatuses[index].Select(s => s.IsReferenceResistanceValueRegistered ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "StabilizedState")
            {
                return (MonitoringStatuses[index].Select(s => s.StabilizedState ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "StabilizationConditionPowerTemperature")
            {
                return (MonitoringStatuses[index].Select(s => s.StabilizationConditionPowerTemperature ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "StabilizationConditionResistanceValue")
            {
                return (MonitoringStatuses[index].Select(s => s.StabilizationConditionResistanceValue ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "InputPresent")
            {
                return (MonitoringStatuses[index].Select(s => s.IsInputPresent ? 1 : 0), MonitoringStatuses[index].Select(s => s.TimeStampIndex));
            }

            // These keys match those listed by K7tmMeasureStatus.GetStatusDetailNames and read the
            // per-channel measurement statuses.
            if (statusKey == "ResistanceValueOutOfRangeError")
            {
                return (MeasureStatuses[index].Select(s => s.IsResistanceValueOutOfRangeError ? 1 : 0), MeasureStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "VoltageValueOutOfRangeError")
            {
                return (MeasureStatuses[index].Select(s => s.IsVoltageValueOutOfRangeError ? 1 : 0), MeasureStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "CurrentValueOutOfRangeError")
            {
                return (MeasureStatuses[index].Select(s => s.IsCurrentValueOutOfRangeError ? 1 : 0), MeasureStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "TemperatureDataNotRefreshedError")
            {
                return (MeasureStatuses[index].Select(s => s.IsTemperatureDataNotRefreshedError ? 1 : 0), MeasureStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "NotStabilizedError")
            {
                return (MeasureStatuses[index].Select(s => s.IsNotStabilizedError ? 1 : 0), MeasureStatuses[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ADError")
            {
                return (MeasureStatuses[index].Select(s => s.IsADError ? 1 : 0), MeasureStatuses[index].Select(s => s.TimeStampIndex));
            }

            // The AS prefix keeps the per-channel alarm keys apart from the device-wide keys of
            // the same name checked above, which read DeviceStatuses instead.
            if (statusKey == "ASHeaterDeteriorationAlarmWarning")
            {
                return (AlarmStatus[index].Select(s => s.HeaterDeteriorationAlarmWarning ? 1 : 0), AlarmStatus[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ASHeaterDeteriorationAlarmCritical")
            {
                return (AlarmStatus[index].Select(s => s.HeaterDeteriorationAlarmCritical ? 1 : 0), AlarmStatus[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ASLastResistanceValueChangeRateAlarm")
            {
                return (AlarmStatus[index].Select(s => s.LastResistanceValueChangeRateAlarm ? 1 : 0), AlarmStatus[index].Select(s => s.TimeStampIndex));
            }

            if (statusKey == "ASHeaterBurnoutAlarm")
            {
                return (AlarmStatus[index].Select(s => s.HeaterBurnoutAlarm ? 1 : 0), AlarmStatus[index].Select(s => s.TimeStampIndex));
            }

            // Any other key, including one that differs from a known key only in letter case since
            // string == compares ordinally, returns two empty sequences.
            return (new List<int>(), new List<int>());
        }
    }
}
