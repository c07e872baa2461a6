using System.Collections.Generic;
using System.Runtime.Serialization;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// Represents the monitoring status type.
    /// </summary>
    [DataContract]
    [KnownType(typeof(K7tmMonitoringStatus))]
    public class K7tmMonitoringStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// Gets whether the reference resistance registered.
        /// </summary>
        public bool ReferenceResistanceValueEvaluationState => StatusBits[0];

        /// <summary>
        /// Gets whether the reference resistance value has been successfully registered.
        /// </summary>
        public bool IsReferenceResistanceValueRegistrationSucceeded => StatusBits[1];

        /// <summary>
        /// Gets whether the reference resistance value is temporarily registered.
        /// </summary>
        public bool IsReferenceResistanceValueTemporarilyRegistered => StatusBits[2];

        /// <summary>
        /// Gets whether the reference resistance value is registered.
        /// </summary>
        public bool IsReferenceResistanceValueRegistered => StatusBits[3];

        /// <summary>
        /// Gets the stabilized state.
        /// </summary>
        public bool StabilizedState => StatusBits[4];

        /// <summary>
        /// Gets whether the power to reach the measurement channel meets the conditions.
        /// </summary>
        public bool StabilizationConditionPowerTemperature => StatusBits[5];

        /// <summary>
        /// Gets whether the measurement value (current value) is stable.
        /// </summary>
        public bool StabilizationConditionResistanceValue => StatusBits[6];

        /// <summary>
        /// Gets whether the input detection status (optional function) of the measurement channel.
        /// </summary>
        public bool IsInputPresent => StatusBits[7];

        /// <summary>
        /// Gets or sets the timeStamp index.
        /// </summary>
        public int TimeStampIndex { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="K7tmMonitoringStatus" /> class.
        /// </summary>
        /// <param name="referenceResistanceValueEvaluationState">A value indicating whether the reference resistance registered.</param>
        /// <param name="isReferenceResistanceValueRegistrationSucceeded">A value indicating whether the reference resistance value was successfully registered.</param>
        /// <param name="isReferenceResistanceValueTemporarilyRegistered">A value indicating whether the reference resistance value is temporarily registered.</param>
        /// <param name="isReferenceResistanceValueRegistered">A value indicating whether the reference resistance value is registered.</param>
        /// <param name="stabilizedState">The stabilized state.</param>
        /// <param name="stabilizationConditionPowerTemperature">A value indicating whether the power of the measurement channel meets the conditions.</param>
        /// <param name="stabilizationConditionResistanceValue">A value indicating whether the measured value (current value) is stable.</param>
        /// <param name="isInputPresent">A value indicating whether the measure channel contain the input.</param>
        /// <param name="timeStampIndex">The timeStamp index.</param>
        public K7tmMonitoringStatus(bool referenceResistanceValueEvaluationState, bool isReferenceResistanceValueRegistrationSucceeded, bool isReferenceResistanceValueTemporarilyRegistered, bool isReferenceResistanceValueRegistered, bool stabilizedState, bool stabilizationConditionPowerTemperature, bool stabilizationConditionResistanceValue, bool isInputPresent, int timeStampIndex)
            : base(0)
        {
            StatusBits.Set(0, referenceResistanceValueEvaluationState);
            StatusBits.Set(1, isReferenceResistanceValueRegistrationSucceeded);
            StatusBits.Set(2, isReferenceResistanceValueTemporarilyRegistered);
            StatusBits.Set(3, isReferenceResistanceValueRegistered);
            StatusBits.Set(4, stabilizedState);
            StatusBits.Set(5, stabilizationConditionPowerTemperature);
            StatusBits.Set(6, stabilizationConditionResistanceValue);
            StatusBits.Set(7, isInputPresent);
            TimeStampIndex = timeStampIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="K7tmMonitoringStatus" /> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="timeStampIndex">The timeStamp index.</param>
        public K7tmMonitoringStatus(short status, int timeStampIndex)
            : base(status)
        {
            TimeStampIndex = timeStampIndex;
        }

        /// <summary>
        /// Gets the status detail names.
        /// </summary>
        public static IEnumerable<K7tmStatus> GetStatusDetailNames()
        {
            return new List<K7tmStatus>()
            {
                new K7tmStatus("ReferenceResistanceValueEvaluationState", Resources.ReferenceResistanceValueEvaluationState),
                new K7tmStatus("ReferenceResistanceValueRegistrationSucceeded", Resources.ReferenceResistanceValueRegistrationSucceeded),
                new K7tmStatus("ReferenceResistanceValueTemporarilyRegistered", Resources.ReferenceResistanceValueTemporarilyRegistered),
                new K7tmStatus("ReferenceResistanceValueRegistered", Resources.ReferenceResistanceValueRegistered),
                new K7tmStatus("StabilizedState", Resources.StabilizedState),
                new K7tmStatus("StabilizationConditionPowerTemperature", Resources.StabilizationConditionPowerTemperature),
                new K7tmStatus("StabilizationConditionResistanceValue", Resources.StabilizationConditionResistanceValue),
                new K7tmStatus("InputPresent", Resources.InputPresent),
            };
        }

        /// <summary>
        /// Returns the error text.
        /// </summary>
        public string GetErrorText() => string.Empty;
    }
}
