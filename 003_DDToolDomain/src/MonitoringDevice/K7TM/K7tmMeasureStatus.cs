using System.Collections.Generic;
using System.Runtime.Serialization;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// Represents the K7TMMeasureStatus type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(K7tmMeasureStatus))]
    public class K7tmMeasureStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// Gets whether the result value abnormal.
        /// </summary>
        public bool IsResistanceValueOutOfRangeError => StatusBits[0];

        /// <summary>
        /// Gets whether the effective value of voltage is outside the standards.
        /// </summary>
        public bool IsVoltageValueOutOfRangeError => StatusBits[1];

        /// <summary>
        /// Gets whether the effective value of current is outside the standards.
        /// </summary>
        public bool IsCurrentValueOutOfRangeError => StatusBits[2];

        /// <summary>
        /// Gets whether the temperature data has not been refreshed.
        /// </summary>
        public bool IsTemperatureDataNotRefreshedError => StatusBits[3];

        /// <summary>
        /// Gets whether the vibration of the result value is outside the standards.
        /// </summary>
        public bool IsNotStabilizedError => StatusBits[4];

        /// <summary>
        /// Gets whether the A/D conversion error.
        /// </summary>
        public bool IsADError => StatusBits[5];

        /// <summary>
        /// Gets or sets the timeStamp index.
        /// </summary>
        public int TimeStampIndex { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="K7tmMeasureStatus" /> class.
        /// </summary>
        /// <param name="isResistanceValueOutOfRangeError">A value indicating whether the resistance value is out of range error.</param>
        /// <param name="isVoltageValueOutOfRangeError">A value indicating whether the voltage value is out of range error.</param>
        /// <param name="isCurrentValueOutOfRangeError">A value indicating whether the Current value is out of range error.</param>
        /// <param name="isTemperatureDataNotRefreshedError">A value indicating whether the temperature data not refresh error.</param>
        /// <param name="isNotStabilizedError">A value indicating whether the not stabilized error.</param>
        /// <param name="isADError">A value indicating whether the A/D conversion error.</param>
        /// <param name="timeStampIndex">The timeStamp index.</param>
        public K7tmMeasureStatus(bool isResistanceValueOutOfRangeError, bool isVoltageValueOutOfRangeError, bool isCurrentValueOutOfRangeError, bool isTemperatureDataNotRefreshedError, bool isNotStabilizedError, bool isADError, int timeStampIndex)
            : base(0)
        {
            StatusBits.Set(0, isResistanceValueOutOfRangeError);
            StatusBits.Set(1, isVoltageValueOutOfRangeError);
            StatusBits.Set(2, isCurrentValueOutOfRangeError);
            StatusBits.Set(3, isTemperatureDataNotRefreshedError);
            StatusBits.Set(4, isNotStabilizedError);
            StatusBits.Set(5, isADError);
            TimeStampIndex = timeStampIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="K7tmMeasureStatus" /> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="timeStampIndex">The timeStamp index.</param>
        public K7tmMeasureStatus(short status, int timeStampIndex)
            : base(status)
        {
            TimeStampIndex = timeStampIndex;
        }

        /// <summary>
        /// Returns the error text.
        /// </summary>
        public string GetErrorText() => string.Empty;

        /// <summary>
        /// Gets the status detail names.
        /// </summary>
        public static IEnumerable<K7tmStatus> GetStatusDetailNames()
        {
            return new List<K7tmStatus>()
            {
                new K7tmStatus("ResistanceValueOutOfRangeError", Resources.ResistanceValueOutOfRangeError),
                new K7tmStatus("VoltageValueOutOfRangeError", Resources.VoltageValueOutOfRangeError),
                new K7tmStatus("CurrentValueOutOfRangeError", Resources.CurrentValueOutOfRangeError),
                new K7tmStatus("TemperatureDataNotRefreshedError", Resources.TemperatureDataNotRefreshedError),
                new K7tmStatus("NotStabilizedError", Resources.NotStabilizedError),
                new K7tmStatus("ADError", Resources.ADError),
            };
        }

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        public bool HasError =>
            IsResistanceValueOutOfRangeError ||
            IsVoltageValueOutOfRangeError ||
            IsCurrentValueOutOfRangeError ||
            IsTemperatureDataNotRefreshedError ||
            IsNotStabilizedError ||
            IsADError;
    }
}
