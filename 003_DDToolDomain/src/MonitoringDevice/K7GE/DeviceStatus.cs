/*
 * Holds a device status word as named flags over bit positions of StatusBits from StatusBase, and
 * builds it either from a raw short or from the individual flags. GetStatusDetailNames gives
 * display names in the same order as the flag properties.
 */
using DDTool.Domain.Common;
using DDTool.Domain.Properties;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    [DataContract]
    [KnownType(typeof(StatusBase))]
    public class DeviceStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// Bit 6 has no property, so only bits 0 to 5 and bit 7 are read.
        /// </summary>
        public bool ComprehensiveAlarm1 => StatusBits.Get(0);
        public bool ComprehensiveAlarm2 => StatusBits.Get(1);
        public bool OperationLevel => StatusBits.Get(2);
        public bool AutomaticMeasurementInProgress => StatusBits.Get(3);
        public bool ManualMeasurement => StatusBits.Get(4);
        public bool RunningTime => StatusBits.Get(5);
        public bool TriggerInputContacts => StatusBits.Get(7);

        /// <summary>
        /// Starts from an all-zero status, so bit 6 stays clear and only the seven listed bits can
        /// be set.
        /// </summary>
        public DeviceStatus(bool ComprehensiveAlarm1, bool ComprehensiveAlarm2, bool OperationLevel, bool AutomaticMeasurementInProgress,
            bool ManualMeasurement, bool RunningTime, bool TriggerInputContacts)
            : base(0)
        {
            StatusBits.Set(0, ComprehensiveAlarm1);
            StatusBits.Set(1, ComprehensiveAlarm2);
            StatusBits.Set(2, OperationLevel);
            StatusBits.Set(3, AutomaticMeasurementInProgress);
            StatusBits.Set(4, ManualMeasurement);
            StatusBits.Set(5, RunningTime);
            StatusBits.Set(7, TriggerInputContacts);
        }

        /// <summary>
        /// Takes the raw status word as it stands, with every bit, including bit 6, kept from the
        /// value.
        /// </summary>
        internal DeviceStatus(short status) : base(status)
        {
        }

        public string GetErrorText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns seven names, one per flag property in bit order, with no entry for the skipped
        /// bit 6.
        /// </summary>
        public static IEnumerable<string> GetStatusDetailNames()
        {
            return new List<string>()
            {
                Resources.ComprehensiveAlarm1,
                Resources.ComprehensiveAlarm2,
                Resources.OperationLevel,
                Resources.AutomaticMeasurementInProgress,
                Resources.ManualMeasurement,
                Resources.RunningTime,
                Resources.TriggerInputContacts
            };
        }
    }
}
