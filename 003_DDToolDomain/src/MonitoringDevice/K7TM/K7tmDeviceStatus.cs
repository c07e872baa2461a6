/*
 * Exposes a K7TM device status word as nine flags, each property reading a fixed bit (0 to 8) of
 * StatusBits from StatusBase. An instance is built either from a raw ushort or from nine flags
 * written into a zero word. GetStatusDetailNames lists the same nine statuses with display names,
 * in bit order. GetErrorText returns an empty string, so this status never contributes error text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// K7TMの機器ステータス
    /// </summary>
    [DataContract]
    [KnownType(typeof(K7tmDeviceStatus))]
    public class K7tmDeviceStatus : StatusBase, IDeviceStatus
    {
        public bool HeaterDeteriorationAlarmWarning => StatusBits[0];

        public bool HeaterDeteriorationAlarmCritical => StatusBits[1];

        public bool LastResistanceValueChangeRateAlarm => StatusBits[2];

        public bool HeaterBurnoutAlarm => StatusBits[3];

        public bool IsOnOperation => StatusBits[4];

        public bool IsOnOperationStopped => StatusBits[5];

        public bool IsDeviceError => StatusBits[6];

        public bool IsRunningTimeMeasurementError => StatusBits[7];

        public bool RunningTime => StatusBits[8];

        public K7tmDeviceStatus(bool heaterDeteriorationAlarmWarning, bool heaterDeteriorationAlarmCritical, bool lastResistanceValueChangeRateAlarm, bool heaterBurnoutAlarm,
            bool isOnOperation, bool isOnOperationStopped, bool isDeviceError, bool isRunningTimeMeasurementError, bool runningTime)
            : base(0)
        {
            StatusBits.Set(0, heaterDeteriorationAlarmWarning);
            StatusBits.Set(1, heaterDeteriorationAlarmCritical);
            StatusBits.Set(2, lastResistanceValueChangeRateAlarm);
            StatusBits.Set(3, heaterBurnoutAlarm);
            StatusBits.Set(4, isOnOperation);
            StatusBits.Set(5, isOnOperationStopped);
            StatusBits.Set(6, isDeviceError);
            StatusBits.Set(7, isRunningTimeMeasurementError);
            StatusBits.Set(8, runningTime);
        }

        public K7tmDeviceStatus(ushort status) : base(status)
        {
        }

        public static IEnumerable<K7tmStatus> GetStatusDetailNames()
        {
            // The entries follow the property bit order, so the entry at position i describes
            // StatusBits[i].
            return new List<K7tmStatus>()
            {
                new K7tmStatus(K7tmStatusSource.DS_HDAW, Resources.HeaterDeteriorationAlarmWarning),
                new K7tmStatus(K7tmStatusSource.DS_HDAC, Resources.HeaterDeteriorationAlarmCritical),
                new K7tmStatus(K7tmStatusSource.DS_LRVCRA, Resources.LastResistanceValueChangeRateAlarm),
                new K7tmStatus(K7tmStatusSource.DS_HBA, Resources.HeaterBurnoutAlarm),
                new K7tmStatus(K7tmStatusSource.DS_OP, Resources.Operation),
                new K7tmStatus(K7tmStatusSource.DS_OP_S, Resources.OperationStop),
                new K7tmStatus(K7tmStatusSource.DS_DE, Resources.DeviceError_K7TM),
                new K7tmStatus(K7tmStatusSource.DS_RTME, Resources.RunningTimeMeasurementError),
                new K7tmStatus(K7tmStatusSource.DS_RT, Resources.RunningTime),
            };
        }

        public string GetErrorText() => string.Empty;
    }
}
