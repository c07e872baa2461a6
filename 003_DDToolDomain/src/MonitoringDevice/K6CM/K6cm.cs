/*
 * Holds the persisted configuration and live alarm state of one monitoring device that can be a
 * CI2, VB or IS model. Model drives most behaviour: the constructor sets it first, then builds the
 * device address, the logging feature lists and the decimal places that depend on it. Setting
 * CurrentInputRange passes the change on through ResetDecimalPlace and GetDecimalPlace to the
 * trigger level, the current alarm thresholds and every LoggingParameter. Each SetDefaultValuesTo*
 * method resets one settings group and reports whether anything had to change. GetAlarmInfo turns
 * thresholds into AlarmInfo objects, and the alarm flags read the newest entries in K6cmStatuses.
 */
using System.Net;
using System.Runtime.Serialization;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using AlarmLatchRange = DDTool.Domain.MonitoringDevice.K6CM.Settings.AlarmLatchRange;
using TemperatureUnitRange = DDTool.Domain.MonitoringDevice.K6CM.Settings.TemperatureUnitRange;
using UseRunningTimeRange = DDTool.Domain.MonitoringDevice.K6CM.Settings.UseRunningTimeRange;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    /// <summary>
    /// Only members marked [DataMember] are written by the data contract serializer; IpAddress,
    /// K6cmStatuses, TimeStamps and the public fields further down are not saved.
    /// </summary>
    [DataContract]
    [KnownType(typeof(K6cm))]
    public class K6cm : Entity, IMonitoringDevice, IDeviceAddress
    {
        #region --- field ---

        /// <summary>
        /// Fallback host address, used by the IpAddress initializer, by the devIPAddress
        /// initializer, by IpAddressText when parsing fails and by
        /// SetDefaultValuesToCommunicationSettings.
        /// </summary>
        public static readonly byte[] DefaultIpAddress = [192, 168, 250, 10];
        public static readonly TriggerModes defaultTriggerMode = TriggerModes.Continuous;
        public static readonly TriggerClassifications defaultTriggerClassification = TriggerClassifications.Rise;
        /// <summary>
        /// These two bounds are passed unchanged as the allowed threshold range to every AlarmInfo
        /// that GetAlarmInfo builds.
        /// </summary>
        public static readonly int MinimumAlarmThreshold = -32761;
        public static readonly int MaximumAlarmThreshold = 32761;
        public static readonly int DefaultAlarmThreshold = 1;
        public static readonly int DefaultMaxValue = -32761;
        public static readonly int DefaultMinValue = 32761;
        /// <summary>
        /// Same resource string as the first entry of DefaultMotorPolesSources, so the default
        /// selection is always one of the offered choices.
        /// </summary>
        public static readonly string DefaultNumberOfPoles = DDTool.Domain.Properties.Resources.MotorPolesTwo;
        /// <summary>
        /// MotorPolesSource starts out referring to this same static list object rather than a
        /// copy, so every instance sees the same list until the property is replaced.
        /// </summary>
        public static readonly List<string> DefaultMotorPolesSources = [DDTool.Domain.Properties.Resources.MotorPolesTwo, DDTool.Domain.Properties.Resources.MotorPolesFour, DDTool.Domain.Properties.Resources.MotorPolesSix, DDTool.Domain.Properties.Resources.MotorPolesEight];
        public static readonly int EtherLinkupTimeAfterReset = 8000;
        private List<Analysis.Features> allFeatures = [];
        /// <summary>
        /// Read-only view over the private list; callers cannot add or remove entries through it.
        /// </summary>
        public IReadOnlyList<Analysis.Features> AllFeatures => this.allFeatures;

        [DataMember]
        public K7GE.Settings.TriggerSignalReverse TriggerSignalReverse { get; set; }

        [DataMember]
        public bool IsEnabledDuplicateAddress { get; set; } = true;

        [DataMember]
        public Models ModelsType { get; set; } = Models.K6CM;

        #endregion --- field ---

        #region --- constructor ---

        /// <summary>
        /// The default argument makes a parameterless constructor produce a CI2 device, and
        /// base(Guid.NewGuid()) gives each instance a new Id.
        /// </summary>
        public K6cm(K6cmModels model = K6cmModels.CI2) : base(Guid.NewGuid())
        {
            // Model must be set before the three initializers below, because each of them branches
            // on it or loads features for it.
            this.Model = model;
            // Replaces the field-initialized address with one named by this entity's Id string and
            // carrying any-address values for address, mask and gateway.
            this.DevIpAddress = new DevIpAddress(this.Id.ToString(), IPAddress.Any, IPAddress.Any.GetAddressBytes(), IPAddress.Any.GetAddressBytes(), IpSettingMethod.STATIC_IP);
            this.InitializeAllLoggingFeaturesAndStatuses();
            // The backing field's initializer does not go through the CurrentInputRange setter, so
            // the matching decimal places for the default 0–200 A range are applied here
            // explicitly.
            this.ResetDecimalPlace(this.CurrentInputRange);
            this.InitializeLoggingTargetInfo();
        }

        #endregion --- constructor ---

        #region -- プロパティ --

        /// <summary>
        /// Filled only by SetVersion and joined with MinorRevision in GetVersion; being private, it
        /// is reachable from outside only through Version.
        /// </summary>
        [DataMember]
        private string MajorRevision { get; set; }

        [DataMember]
        private string MinorRevision { get; set; }

        [DataMember]
        public K6cmModels Model { get; set; }

        /// <summary>
        /// Not a data member itself; it is saved and restored through IpAddressText.
        /// </summary>
        public IPAddress IpAddress { get; set; } = new IPAddress(DefaultIpAddress);

        public IPAddress Address { get; set; } = IPAddress.Any;

        [DataMember]
        public byte[] SubnetMask { get; set; } = IPAddress.Any.GetAddressBytes();

        [DataMember]
        public byte[] DefaultGateway { get; set; } = IPAddress.Any.GetAddressBytes();

        /// <summary>
        /// The backing field is the serialized form, while the DevIpAddress property that wraps it
        /// is marked IgnoreDataMember, so the value is written only once. The constructor
        /// overwrites this initial value.
        /// </summary>
        [DataMember]
        private DevIpAddress devIPAddress = new(string.Empty, new IPAddress(DefaultIpAddress), [], [], IpSettingMethod.STATIC_IP);

        [DataMember]
        public bool IsIpAddressTextBox { get; set; }

        /// <summary>
        /// Recomputed from Model on every read; the string comparisons in
        /// SetDefaultValuesToAlarmSettings and GetAlarmInfo depend on the exact strings
        /// GetModelName returns.
        /// </summary>
        public string ModelName => this.GetModelName();

        public string Type { get; }

        public string Version => this.GetVersion();

        /// <summary>
        /// Serialized text form of IpAddress: reading formats the current address and writing
        /// parses it back.
        /// </summary>
        [DataMember]
        public string IpAddressText
        {
            get => this.IpAddress.ToString();
            set
            {
                if (!IPAddress.TryParse(value, out IPAddress? newIpAddress) || newIpAddress == null)
                {
                    this.IpAddress = new IPAddress(DefaultIpAddress);
                }
                else
                {
                    this.IpAddress = newIpAddress;
                }
            }
        }

        /// <summary>
        /// Alarm settings are not part of this check; IsAlarmSettingsCompleted is tracked on its
        /// own.
        /// </summary>
        public bool IsBasicSettingsCompleted => this.IsCommunicationSettingsCompleted && this.IsInitialSettingsCompleted && this.IsTriggerSettingsCompleted;

        [DataMember]
        public bool IsCommunicationSettingsCompleted { get; set; }

        [DataMember]
        public bool IsInitialSettingsCompleted { get; set; }

        [DataMember]
        public bool IsTriggerSettingsCompleted { get; set; }

        [DataMember]
        public bool IsAlarmSettingsCompleted { get; set; }

        [IgnoreDataMember]
        public DevIpAddress DevIpAddress
        {
            get => this.devIPAddress;
            set => this.devIPAddress = value;
        }

        /// <summary>
        /// The decimal place given here is overwritten in the constructor by ResetDecimalPlace: 1
        /// or 2 for CI2 depending on the input range, 2 for VB and 3 for IS. The private setter
        /// means the object is never swapped from outside, only reset through Initialize.
        /// </summary>
        [DataMember]
        public QuantityParameter TriggerLevel { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.TriggerLevel, InitialValue: 0, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 3);

        [DataMember]
        public QuantityParameter DelayCount { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DelayCount, InitialValue: 0, MinimumValue: 0, MaximumValue: 6000, DecimalPlace: 1);

        [DataMember]
        public QuantityParameter MeasureCount { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.MeasureCount, InitialValue: 1, MinimumValue: 1, MaximumValue: 6000, DecimalPlace: 1);

        /// <summary>
        /// The defaults of this and the following trigger-related properties must match the values
        /// that SetDefaultValuesToTriggerSettings compares against and restores, or that method
        /// would report a change after every reset.
        /// </summary>
        [DataMember]
        public TriggerModeRange CurrentTriggerModeRange { get; set; } = TriggerModeRange.FreeRun;

        [DataMember]
        public MovingAverageTimesRange CurrentMovingAverageTimesRange { get; set; } = MovingAverageTimesRange.OFF;

        private DegradationLevel1MovingAverageTimes currentDegradationLevel1 = DegradationLevel1MovingAverageTimes.T8;

        [DataMember]
        public DegradationLevel1MovingAverageTimes CurrentDegradationLevel1MovingAverageTimes
        {
            get => this.currentDegradationLevel1;
            set => this.currentDegradationLevel1 = value;
        }

        private DegradationLevel2MovingAverageTimes currentDegradationLevel2 = DegradationLevel2MovingAverageTimes.OFF;

        [DataMember]
        public DegradationLevel2MovingAverageTimes CurrentDegradationLevel2MovingAverageTimes
        {
            get => this.currentDegradationLevel2;
            set => this.currentDegradationLevel2 = value;
        }

        private TriggerTypeRange currentTriggerTypeRange = TriggerTypeRange.RisingEdge;

        [DataMember]
        public TriggerTypeRange CurrentTriggerTypeRange
        {
            get => this.currentTriggerTypeRange;
            set => this.currentTriggerTypeRange = value;
        }

        private UsingInverterRange currentUsingInverterRange = Settings.UsingInverterRange.OFF;

        [DataMember]
        public UsingInverterRange CurrentUsingInverterRange
        {
            get => this.currentUsingInverterRange;
            set => this.currentUsingInverterRange = value;
        }

        /// <summary>
        /// Default values of the initial-settings group must stay in step with the comparisons and
        /// assignments in SetDefaultValuesToInitialSettings.
        /// </summary>
        private TemperatureUnitRange currentTemperatureUnitRange = TemperatureUnitRange.Celcius;

        [DataMember]
        public TemperatureUnitRange CurrentTemperatureUnitRange
        {
            get => this.currentTemperatureUnitRange;
            set => this.currentTemperatureUnitRange = value;
        }

        private InverterSpecialMeasurementRange currentInverterSpecialMeasurementRange = InverterSpecialMeasurementRange.OFF;

        [DataMember]
        public InverterSpecialMeasurementRange CurrentInverterSpecialMeasurementRange
        {
            get => this.currentInverterSpecialMeasurementRange;
            set => this.currentInverterSpecialMeasurementRange = value;
        }

        private CircuitTopologyRange currentCircuitTopologyRange = CircuitTopologyRange.S;

        [DataMember]
        public CircuitTopologyRange CurrentCircuitTopologyRange
        {
            get => this.currentCircuitTopologyRange;
            set => this.currentCircuitTopologyRange = value;
        }

        private UseRunningTimeRange currentUseRunningTime = UseRunningTimeRange.Off;

        [DataMember]
        public UseRunningTimeRange CurrentUseRunningTime
        {
            get => this.currentUseRunningTime;
            set => this.currentUseRunningTime = value;
        }

        private AlarmLatchRange currentAlarmLatch = AlarmLatchRange.Enable;

        [DataMember]
        public AlarmLatchRange CurrentAlarmLatch
        {
            get => this.currentAlarmLatch;
            set => this.currentAlarmLatch = value;
        }

        /// <summary>
        /// NormallyClose is also the value SetDefaultValuesToInitialSettings compares with and
        /// restores.
        /// </summary>
        private TransistorOutputMethod currentOutputMethod = TransistorOutputMethod.NormallyClose;

        [DataMember]
        public TransistorOutputMethod CurrentOutputMethod
        {
            get => this.currentOutputMethod;
            set
            {
                _ = this.currentOutputMethod;
                this.currentOutputMethod = value;
            }
        }

        /// <summary>
        /// Unlike the other thresholds this one has a public setter. Its decimal place and that of
        /// CurrentFailureCritical are rewritten by ResetDecimalPlace whenever the input range
        /// changes, and GetAlarmInfo passes them on as ValueAsDecimal.
        /// </summary>
        [DataMember]
        public QuantityParameter CurrentFailureWarning { get; set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.CurrentValueAlarm, InitialValue: 2000, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 2);

        [DataMember]
        public QuantityParameter CurrentFailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.CurrentValueAlarm_Abnormal, InitialValue: 2000, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 2);

        /// <summary>
        /// The degradation thresholds use decimal place 0, and GetAlarmInfo passes their Value
        /// rather than ValueAsDecimal.
        /// </summary>
        [DataMember]
        public QuantityParameter DegradationLevel1FailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DegradationLevel1Alarm, InitialValue: 30, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        [DataMember]
        public QuantityParameter DegradationLevel1FailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DegradationLevel1Alarm_Abnormal, InitialValue: 50, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        [DataMember]
        public QuantityParameter DegradationLevel2FailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DegradationLevel2Alarm, InitialValue: 20, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        [DataMember]
        public QuantityParameter DegradationLevel2FailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DegradationLevel2Alarm_Abnormal, InitialValue: 50, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        /// <summary>
        /// Insulation resistance thresholds are the only ones with three decimal places;
        /// GetAlarmInfo uses them for the feature whose Id is 7.
        /// </summary>
        [DataMember]
        public QuantityParameter InsulationResistanceFailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.InsulationResistanceAlarm, InitialValue: 800, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 3);

        [DataMember]
        public QuantityParameter InsulationResistanceFailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.InsulationResistanceAlarm_Abnormal, InitialValue: 400, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 3);

        /// <summary>
        /// Acceleration and velocity thresholds below are passed to AlarmInfo as ValueAsDecimal,
        /// while the motor temperature and temperature gap ones are passed as Value.
        /// </summary>
        [DataMember]
        public QuantityParameter AccelerationFailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.AccelerationAlarm, InitialValue: 50, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 2);

        [DataMember]
        public QuantityParameter AccelerationAlarmCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.AccelerationAlarm_Abnormal, InitialValue: 100, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 2);

        [DataMember]
        public QuantityParameter VelocityFailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.SpeedAlarm, InitialValue: 4000, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 2);

        [DataMember]
        public QuantityParameter VelocityFailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.SpeedAlarm_Abnormal, InitialValue: 4500, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 2);

        [DataMember]
        public QuantityParameter MotorTemperatureFailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.MotorTemperatureAlarm, InitialValue: 80, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        [DataMember]
        public QuantityParameter MotorTemperatureFailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.MotorTemperatureAlarm_Abnormal, InitialValue: 80, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        [DataMember]
        public QuantityParameter TemperatureGapFailureWarning { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DifferentialTemperatureAlarm, InitialValue: 80, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        [DataMember]
        public QuantityParameter TemperatureGapFailureCritical { get; private set; } = new QuantityParameter(DDTool.Domain.Properties.Resources.DifferentialTemperatureAlarm_Abnormal, InitialValue: 80, MinimumValue: 0, MaximumValue: 9999, DecimalPlace: 0);

        /// <summary>
        /// This and the following public fields carry no [DataMember], so the serializer does not
        /// save them.
        /// </summary>
        public string MotorShaftDiameter = string.Empty;

        public string RotationAndDrive = string.Empty;

        public string SelectedNumberOfPoles = DefaultNumberOfPoles;

        public string SelectedRotationOrDrive = DDTool.Domain.Properties.Resources.VBThComboRoTation;

        public int SelectedIndexRotationOrDrive;

        /// <summary>
        /// The two choices are offered in this order; SelectedIndexRotationOrDrive is a separate
        /// field and is not kept in step with SelectedRotationOrDrive by any code here.
        /// </summary>
        [DataMember]
        public List<string> RotationOrDrive { get; set; } = [DDTool.Domain.Properties.Resources.VBThComboFrequency, DDTool.Domain.Properties.Resources.VBThComboRoTation];

        [DataMember]
        public List<string> MotorPolesSource { get; set; } = DefaultMotorPolesSources;

        public string SelectedMeasureTarget = DDTool.Domain.Properties.Resources.Motor;

        public string SelectedItemCapacity = string.Empty;

        public int SelectedCapicity;

        [DataMember]
        public List<string> MeasureTargetSource { get; set; } = [DDTool.Domain.Properties.Resources.Motor, DDTool.Domain.Properties.Resources.Machine];

        /// <summary>
        /// Starts with one empty entry rather than being empty, as does CapicitySource below.
        /// </summary>
        [DataMember]
        public List<string> EquipmentSource { get; set; } = [string.Empty];

        [DataMember]
        public List<string> CapicitySource { get; set; } = [string.Empty];

        [DataMember]
        public K6cmLoggingIntervals LoggingInterval { get; set; } = K6cmLoggingIntervals._5Seconds;

        /// <summary>
        /// Emptied by InitializeAllLoggingFeaturesAndStatuses.
        /// </summary>
        [DataMember]
        private List<AlarmInfo> AlarmInfos { get; set; } = [];

        /// <summary>
        /// Not serialized. InitializeAllLoggingFeaturesAndStatuses replaces it with a fresh
        /// instance, and the alarm-raised getters read the last entry of its per-quantity status
        /// lists.
        /// </summary>
        public K6cmStatuses K6cmStatuses { get; private set; } = new();

        /// <summary>
        /// Plain feature list for the current Model, rebuilt by InitializeLoggingTargetInfo; it
        /// holds no decimal-place information.
        /// </summary>
        [DataMember]
        public List<K6cmFeatures> LoggingTargetFeaturesInfo { get; set; } = [];

        /// <summary>
        /// InitializeAllLoggingFeaturesAndStatuses adds the same LoggingParameter objects to this
        /// list and to AllLoggingFeaturesSource. The CurrentInputRange setter still updates both
        /// lists, so decimal places stay right even if they hold separate objects.
        /// </summary>
        [DataMember]
        private List<LoggingParameter> LoggingTargetFeaturesSource { get; set; } = [];

        [DataMember]
        private List<LoggingParameter> AllLoggingFeaturesSource { get; set; } = [];

        public List<DateTime> TimeStamps { get; set; } = [];

        [DataMember]
        public DisplayValueType CurrentDisplayValueType { get; set; } = DisplayValueType.ValueTypePV;

        public IReadOnlyList<LoggingParameter> LoggingTargetFeatures => this.LoggingTargetFeaturesSource;

        public IReadOnlyList<LoggingParameter> AllLoggingFeatures => this.AllLoggingFeaturesSource;

        [DataMember]
        public double SetAccelerationFailureWarning { get; set; }

        [DataMember]
        public double SetAccelerationFailureCritial { get; set; }

        [DataMember]
        public double SetVelocityFailureWarning { get; set; }

        [DataMember]
        public double SetVelocityFailureCritial { get; set; }

        /// <summary>
        /// Text labels paired with LowerAlarmRaised (warning level) and HigherAlarmRaised (critical
        /// level).
        /// </summary>
        public string LowerAlarmExpression => DDTool.Domain.Properties.Resources.IndividualAlarmResult_Warning;

        public string HigherAlarmExpression => DDTool.Domain.Properties.Resources.IndividualAlarmResult_Critical;

        public bool LowerAlarmRaised => this.GetLowerAlarmRaised();

        public bool HigherAlarmRaised => this.GetHigherAlarmRaised();

        /// <summary>
        /// Fixed at false; no state of this class makes the indicator blink.
        /// </summary>
        public bool AlarmIndicatorBlinking => false;

        public bool IsDisconnected { get; set; } = false;

        private CurrentInputRanges currentInputRange = CurrentInputRanges._0to200A;

        /// <summary>
        /// Changing the range has side effects: the decimal places of TriggerLevel, the current
        /// thresholds and every logging parameter are recalculated.
        /// </summary>
        [DataMember]
        public CurrentInputRanges CurrentInputRange
        {
            get => this.currentInputRange;
            set
            {
                // The field is assigned before ResetDecimalPlace and GetDecimalPlace run, because
                // GetDecimalPlace reads CurrentInputRange and would otherwise use the old range.
                this.currentInputRange = value;
                this.ResetDecimalPlace(value);

                // The lists can be null when this setter runs before they are assigned, as during
                // deserialization, which sets data members in its own order.
                if (this.AllLoggingFeaturesSource != null && this.LoggingTargetFeaturesSource != null)
                {
                    foreach (LoggingParameter parameter in this.AllLoggingFeaturesSource)
                    {
                        // For example, switching to the 0–5 A range makes CI2 current features use
                        // 2 places; any other range gives them 1, and non-current features are
                        // unchanged.
                        int currentDecimalPlace = this.GetDecimalPlace(parameter.Features);
                        parameter.DecimalPlace = currentDecimalPlace;
                    }

                    foreach (LoggingParameter parameter in this.LoggingTargetFeaturesSource)
                    {
                        int decimalPlace = this.GetDecimalPlace(parameter.Features);
                        parameter.DecimalPlace = decimalPlace;
                    }
                }
            }
        }

        #endregion -- プロパティ --

        #region -- 公開メソッド --

        /// <summary>
        /// Always restores the communication defaults, and returns true only if at least one
        /// checked value differed beforehand. An instance that is already at the defaults returns
        /// false.
        /// </summary>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            bool isMatchDefaultValue = false;

            // Addresses are compared as byte sequences. The class's own SubnetMask and
            // DefaultGateway properties are neither checked nor reset here; only those held in
            // DevIpAddress are.
            if (!this.IpAddress.GetAddressBytes().SequenceEqual(DefaultIpAddress) ||
                !this.DevIpAddress.Address.GetAddressBytes().SequenceEqual(IPAddress.Any.GetAddressBytes()) ||
                !this.DevIpAddress.SubnetMask.SequenceEqual(IPAddress.Any.GetAddressBytes()) ||
                !this.DevIpAddress.DefaultGateway.SequenceEqual(IPAddress.Any.GetAddressBytes()))
            {
                isMatchDefaultValue = true;
            }

            this.IpAddress = new IPAddress(DefaultIpAddress);
            // Updates the existing DevIpAddress object in place instead of creating a new one, so
            // its name (the Id string) is kept.
            this.DevIpAddress.SetValue(IPAddress.Any, IPAddress.Any.GetAddressBytes(), IPAddress.Any.GetAddressBytes(), IpSettingMethod.STATIC_IP);

            return isMatchDefaultValue;
        }

        /// <summary>
        /// Same pattern as the communication reset: all nine values are restored every time, and
        /// the return value says whether any of them had differed.
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            bool isMatchDefaultValue = false;

            // 初期設定のいずれかの項目が初期値と異なる場合
            if (this.CurrentOutputMethod != TransistorOutputMethod.NormallyClose ||
                this.CurrentInputRange != CurrentInputRanges._0to200A ||
                this.CurrentAlarmLatch != AlarmLatchRange.Enable ||
                this.CurrentUseRunningTime != UseRunningTimeRange.Off ||
                this.CurrentDisplayValueType != DisplayValueType.ValueTypePV ||
                this.CurrentTemperatureUnitRange != TemperatureUnitRange.Celcius ||
                this.CurrentCircuitTopologyRange != CircuitTopologyRange.S ||
                this.CurrentUsingInverterRange != UsingInverterRange.OFF ||
                this.CurrentInverterSpecialMeasurementRange != InverterSpecialMeasurementRange.OFF)
            {
                isMatchDefaultValue = true;
            }

            this.CurrentTemperatureUnitRange = TemperatureUnitRange.Celcius;
            this.CurrentCircuitTopologyRange = CircuitTopologyRange.S;
            this.CurrentUsingInverterRange = UsingInverterRange.OFF;
            this.CurrentInverterSpecialMeasurementRange = InverterSpecialMeasurementRange.OFF;
            this.CurrentOutputMethod = TransistorOutputMethod.NormallyClose;
            // This goes through the CurrentInputRange setter, so resetting the range also
            // recomputes every decimal place that depends on it.
            this.CurrentInputRange = CurrentInputRanges._0to200A;
            this.CurrentAlarmLatch = AlarmLatchRange.Enable;
            this.CurrentUseRunningTime = UseRunningTimeRange.Off;
            this.CurrentDisplayValueType = DisplayValueType.ValueTypePV;

            return isMatchDefaultValue;
        }

        /// <summary>
        /// QuantityParameter values are compared with their own InitialValue before Initialize is
        /// called, so the result reflects the state before the reset.
        /// </summary>
        public bool SetDefaultValuesToTriggerSettings()
        {
            bool isMatchDefaultValue = false;

            // トリガー設定のいずれかの項目が初期値と異なる場合
            if (this.CurrentTriggerModeRange != TriggerModeRange.FreeRun ||
                this.CurrentMovingAverageTimesRange != MovingAverageTimesRange.OFF ||
                this.CurrentDegradationLevel1MovingAverageTimes != DegradationLevel1MovingAverageTimes.T8 ||
                this.CurrentDegradationLevel2MovingAverageTimes != DegradationLevel2MovingAverageTimes.OFF ||
                this.CurrentTriggerTypeRange != TriggerTypeRange.RisingEdge ||
                this.TriggerLevel.Value != this.TriggerLevel.InitialValue ||
                this.DelayCount.Value != this.DelayCount.InitialValue ||
                this.MeasureCount.Value != this.MeasureCount.InitialValue)
            {
                isMatchDefaultValue = true;
            }

            this.CurrentTriggerModeRange = TriggerModeRange.FreeRun;
            this.CurrentMovingAverageTimesRange = MovingAverageTimesRange.OFF;
            this.CurrentDegradationLevel1MovingAverageTimes = DegradationLevel1MovingAverageTimes.T8;
            this.CurrentDegradationLevel2MovingAverageTimes = DegradationLevel2MovingAverageTimes.OFF;
            this.CurrentTriggerTypeRange = TriggerTypeRange.RisingEdge;
            this.TriggerLevel.Initialize();
            this.DelayCount.Initialize();
            this.MeasureCount.Initialize();

            return isMatchDefaultValue;
        }

        /// <summary>
        /// Unlike the other reset methods, Initialize runs only when a checked threshold differs,
        /// and only the group that matches the model is examined and reset.
        /// </summary>
        public bool SetDefaultValuesToAlarmSettings()
        {
            bool isMatchDefaultValue = false;

            // アラーム設定(CI)のいずれかの項目が初期値と異なる場合
            if (this.ModelName == "K6CM-CI2")
            {
                // A CI2 device resets the current and both degradation threshold pairs together if
                // any one of the six differs.
                if (this.CurrentFailureWarning.Value != this.CurrentFailureWarning.InitialValue ||
                this.CurrentFailureCritical.Value != this.CurrentFailureCritical.InitialValue ||
                this.DegradationLevel1FailureWarning.Value != this.DegradationLevel1FailureWarning.InitialValue ||
                this.DegradationLevel1FailureCritical.Value != this.DegradationLevel1FailureCritical.InitialValue ||
                this.DegradationLevel2FailureWarning.Value != this.DegradationLevel2FailureWarning.InitialValue ||
                this.DegradationLevel2FailureCritical.Value != this.DegradationLevel2FailureCritical.InitialValue)
                {
                    this.CurrentFailureWarning.Initialize();
                    this.CurrentFailureCritical.Initialize();
                    this.DegradationLevel1FailureWarning.Initialize();
                    this.DegradationLevel1FailureCritical.Initialize();
                    this.DegradationLevel2FailureWarning.Initialize();
                    this.DegradationLevel2FailureCritical.Initialize();
                    isMatchDefaultValue = true;
                }
            }

            // アラーム設定(IS)のいずれかの項目が初期値と異なる場合
            else if (this.ModelName == "K6CM-IS")
            {
                if (this.InsulationResistanceFailureWarning.Value != this.InsulationResistanceFailureWarning.InitialValue ||
                    this.InsulationResistanceFailureCritical.Value != this.InsulationResistanceFailureCritical.InitialValue)
                {
                    this.InsulationResistanceFailureWarning.Initialize();
                    this.InsulationResistanceFailureCritical.Initialize();
                    isMatchDefaultValue = true;
                }
            }

            // アラーム設定(VB)のいずれかの項目が初期値と異なる場合
            else if (this.AccelerationFailureWarning.Value != this.AccelerationFailureWarning.InitialValue ||
                this.AccelerationAlarmCritical.Value != this.AccelerationAlarmCritical.InitialValue ||
                this.VelocityFailureWarning.Value != this.VelocityFailureWarning.InitialValue ||
                this.VelocityFailureCritical.Value != this.VelocityFailureCritical.InitialValue ||
                this.MotorTemperatureFailureWarning.Value != this.MotorTemperatureFailureWarning.InitialValue ||
                this.MotorTemperatureFailureCritical.Value != this.MotorTemperatureFailureCritical.InitialValue ||
                this.TemperatureGapFailureWarning.Value != this.TemperatureGapFailureWarning.InitialValue ||
                this.TemperatureGapFailureCritical.Value != this.TemperatureGapFailureCritical.InitialValue)
            {
                this.AccelerationFailureWarning.Initialize();
                this.AccelerationAlarmCritical.Initialize();
                this.VelocityFailureWarning.Initialize();
                this.VelocityFailureCritical.Initialize();
                this.MotorTemperatureFailureWarning.Initialize();
                this.MotorTemperatureFailureCritical.Initialize();
                this.TemperatureGapFailureWarning.Initialize();
                this.TemperatureGapFailureCritical.Initialize();
                isMatchDefaultValue = true;
            }

            return isMatchDefaultValue;
        }

        #endregion -- 公開メソッド --

        #region -- 内部メソッド --

        /// <summary>
        /// Identifies the model from the product code sequence, which must match one of the
        /// single-element arrays exactly. An empty array, a longer array or any other code returns
        /// false and leaves k6CmModels null.
        /// </summary>
        internal static bool IsK6cm(ushort[] productCodes, out K6cmModels? k6CmModels)
        {
            k6CmModels = default;
            ushort[] productCodesK6cmvb = [508];
            ushort[] productCodesK6cmis = [509];
            ushort[] productCodesK6cmci2 = [511];

            // The checks run in CI2, VB, IS order; because the codes differ, at most one can
            // match.
            if (productCodes.SequenceEqual(productCodesK6cmci2))
            {
                k6CmModels = K6cmModels.CI2;
                return true;
            }
            else if (productCodes.SequenceEqual(productCodesK6cmvb))
            {
                k6CmModels = K6cmModels.VB;
                return true;
            }
            else if (productCodes.SequenceEqual(productCodesK6cmis))
            {
                k6CmModels = K6cmModels.IS;
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion -- 内部メソッド --

        #region -- 非公開メソッド --

        /// <summary>
        /// Returns text only when both parts are present; for example, SetVersion(1, 2) gives
        /// "1.2", and a device whose revisions were never set gives an empty string.
        /// </summary>
        private string GetVersion()
        {
            if (string.IsNullOrEmpty(this.MajorRevision) || string.IsNullOrEmpty(this.MinorRevision))
            {
                return string.Empty;
            }

            return $"{this.MajorRevision}.{this.MinorRevision}";
        }

        /// <summary>
        /// Both parts are stored as decimal strings, so SetVersion(10, 3) makes Version read
        /// "10.3".
        /// </summary>
        public void SetVersion(uint majorRevision, uint minorRevision)
        {
            this.MajorRevision = majorRevision.ToString();
            this.MinorRevision = minorRevision.ToString();
        }

        /// <summary>
        /// A Model value outside the three handled cases yields an empty string, which matches none
        /// of the model-name comparisons elsewhere in the class.
        /// </summary>
        private string GetModelName()
        {
            string modelName = string.Empty;
            switch (this.Model)
            {
                case K6cmModels.CI2:
                    modelName = "K6CM-CI2";
                    break;

                case K6cmModels.VB:
                    modelName = "K6CM-VB";
                    break;

                case K6cmModels.IS:
                    modelName = "K6CM-IS";
                    break;
            }

            return modelName;
        }

        /// <summary>
        /// Decides a feature's display precision from its Symbol.Body text; only a null feature is
        /// guarded, and Symbol is read without a check. The branches are tested in order and the
        /// first match wins, so "VB_VelPV" returns 2 from the VB branch before the IS branch is
        /// reached.
        /// </summary>
        public int GetDecimalPlace(Analysis.IFeatures features)
        {
            if (features == null)
            {
                return 0;
            }

            if (features.Symbol.Body == "CI2_CurrentPV" ||
                features.Symbol.Body == "CI2_CurrentMin" ||
                features.Symbol.Body == "CI2_CurrentMax")
            {
                // CI2 current readings depend on the range: _0to5A gives 2 places and every other
                // range gives 1, the same rule ResetDecimalPlace applies to the current
                // thresholds.
                return this.CurrentInputRange == CurrentInputRanges._0to5A ? 2 : 1;
            }
            else if (features.Symbol.Body == "VB_AccPV" ||
                     features.Symbol.Body == "VB_AccMin" ||
                     features.Symbol.Body == "VB_AccMax" ||
                     features.Symbol.Body == "VB_VelPV" ||
                     features.Symbol.Body == "VB_VelMin" ||
                     features.Symbol.Body == "VB_VelMax" ||
                     features.Symbol.Body == "VB_AccMax")
            {
                return 2;
            }
            else if (features.Symbol.Body == "IS_InsResPV" ||
                     features.Symbol.Body == "IS_InsResMin" ||
                     features.Symbol.Body == "IS_InsResMax" ||
                     features.Symbol.Body == "VB_VelPV")
            {
                return 3;
            }
            else if (features.Symbol.Body == "IS_I0rPV" ||
                     features.Symbol.Body == "IS_I0rMin" ||
                     features.Symbol.Body == "IS_I0rMax" ||
                     features.Symbol.Body == "IS_I0cPV")
            {
                return 1;
            }
            else
            {
                // Any symbol not listed, including degradation and temperature features, is shown
                // with no decimal places.
                return 0;
            }
        }

        /// <summary>
        /// Builds an upper-limit AlarmInfo from the warning and critical thresholds that belong to
        /// the feature. It returns null for a null feature and for any feature Id with no matching
        /// case.
        /// </summary>
        public AlarmInfo? GetAlarmInfo(K6cmFeatures feature)
        {
            AlarmInfo? alarmInfo = null;
            if (feature == null)
            {
                return alarmInfo;
            }

            // Computed once before branching so every AlarmInfo carries the same precision that
            // the logging lists use for this feature.
            int decimalPlace = this.GetDecimalPlace(feature);

            // アラーム設定(CI)の場合
            if (this.ModelName == "K6CM-CI2")
            {
                // Feature Ids are matched against the model-specific index enums cast to int, so
                // the same numeric Id means different features on CI2 and VB.
                switch (feature.Id)
                {
                    case (int)K6cmCIFeaturesIndexes.CI2_CurrentPV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.CurrentFailureWarning.ValueAsDecimal,
                            this.CurrentFailureCritical.ValueAsDecimal,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;

                    case (int)K6cmCIFeaturesIndexes.CI2_DegLv1PV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.DegradationLevel1FailureWarning.Value,
                            this.DegradationLevel1FailureCritical.Value,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;

                    case (int)K6cmCIFeaturesIndexes.CI2_DegLv2PV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.DegradationLevel2FailureWarning.Value,
                            this.DegradationLevel2FailureCritical.Value,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;
                }
            }

            // アラーム設定(VB)の場合
            else if (this.ModelName == "K6CM-VB")
            {
                switch (feature.Id)
                {
                    case (int)K6cmVBFeaturesIndexes.VB_AccPV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.AccelerationFailureWarning.ValueAsDecimal,
                            this.AccelerationAlarmCritical.ValueAsDecimal,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;

                    case (int)K6cmVBFeaturesIndexes.VB_VelPV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.VelocityFailureWarning.ValueAsDecimal,
                            this.VelocityFailureCritical.ValueAsDecimal,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;

                    case (int)K6cmVBFeaturesIndexes.VB_MotTempPV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.MotorTemperatureFailureWarning.Value,
                            this.MotorTemperatureFailureCritical.Value,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;

                    case (int)K6cmVBFeaturesIndexes.VB_TempGapPV:
                        alarmInfo = new AlarmInfo(
                            feature,
                            decimalPlace,
                            AlarmClassifications.Upper,
                            this.TemperatureGapFailureWarning.Value,
                            this.TemperatureGapFailureCritical.Value,
                            MinimumAlarmThreshold,
                            MaximumAlarmThreshold);
                        break;
                }
            }

            // アラーム設定(IS)の場合
            else if (feature.Id == 7)
            {
                alarmInfo = new AlarmInfo(
                    feature,
                    decimalPlace,
                    AlarmClassifications.Upper,
                    this.InsulationResistanceFailureWarning.ValueAsDecimal,
                    this.InsulationResistanceFailureCritical.ValueAsDecimal,
                    MinimumAlarmThreshold,
                    MaximumAlarmThreshold);
            }

            return alarmInfo;
        }

        /// <summary>
        /// Rebuilds the address only when it or its Address is missing, as can happen after
        /// deserialization, which does not run constructors or field initializers; an existing
        /// address is left untouched.
        /// </summary>
        public void InitializeDevIpAddress()
        {
            if (this.DevIpAddress == null || this.DevIpAddress.Address == null)
            {
                this.DevIpAddress = new DevIpAddress(this.Id.ToString(), IPAddress.Any, IPAddress.Any.GetAddressBytes(), IPAddress.Any.GetAddressBytes(), IpSettingMethod.STATIC_IP);
            }
        }

        /// <summary>
        /// Discards time stamps, logging lists, alarm infos and statuses, then rebuilds the lists
        /// for the current Model. Calling it after changing Model is what switches the feature set,
        /// because setting Model alone does not.
        /// </summary>
        public void InitializeAllLoggingFeaturesAndStatuses()
        {
            this.TimeStamps = [];
            this.AllLoggingFeaturesSource = [];
            this.LoggingTargetFeaturesSource = [];
            this.AlarmInfos = [];
            List<K6cmFeatures> allLoggingFeatures = K6cmFeaturesSource.GetAllLoggingFeatures(this.Model, 1);
            foreach (K6cmFeatures feature in allLoggingFeatures)
            {
                int decimalPlace = this.GetDecimalPlace(feature);
                // Each parameter takes its precision from GetDecimalPlace, so CurrentInputRange
                // must already be set for CI2 current features to get the right value.
                LoggingParameter parameter = new LoggingParameter(feature) { DecimalPlace = decimalPlace };
                this.AllLoggingFeaturesSource.Add(parameter);
                // The same object goes into both lists, so every feature starts out as a logging
                // target.
                this.LoggingTargetFeaturesSource.Add(parameter);
            }
            // Replaced last, so the alarm-raised getters see empty status lists and report false
            // until new statuses arrive.
            this.K6cmStatuses = new K6cmStatuses();
        }

        /// <summary>
        /// Repopulates the plain feature list for the current Model, creating it first if
        /// deserialization left it null; earlier contents are always discarded.
        /// </summary>
        public void InitializeLoggingTargetInfo()
        {
            if (this.LoggingTargetFeaturesInfo == null)
            {
                this.LoggingTargetFeaturesInfo = [];
            }

            this.LoggingTargetFeaturesInfo.Clear();
            List<K6cmFeatures> allLoggingFeatures = K6cmFeaturesSource.GetAllLoggingFeatures(this.Model, 1);
            foreach (K6cmFeatures feature in allLoggingFeatures)
            {
                this.LoggingTargetFeaturesInfo.Add(feature);
            }
        }

        /// <summary>
        /// Uses the model passed in rather than this instance's Model. The names are copied into a
        /// new list, and an unhandled value returns an empty list.
        /// </summary>
        public List<string> GetLoggingTargetStatusNames(K6cmModels k6CmModels)
        {
            List<string> statusNames = [];
            switch (k6CmModels)
            {
                case K6cmModels.CI2:
                    statusNames = [.. CIStatuses.GetStatusDetailNames()];
                    break;

                case K6cmModels.VB:
                    statusNames = [.. VBStatuses.GetStatusDetailNames()];
                    break;

                case K6cmModels.IS:
                    statusNames = [.. ISStatuses.GetStatusDetailNames()];
                    break;
            }

            return statusNames;
        }

        /// <summary>
        /// Decides the precision for the model and range: CI2 uses 2 for _0to5A and 1 otherwise, VB
        /// uses 2, and IS uses 3. Only CI2 also updates the current alarm thresholds; TriggerLevel
        /// gets the value for every model.
        /// </summary>
        private void ResetDecimalPlace(CurrentInputRanges? currentInput)
        {
            int currentDecimalPlace = 1;

            switch (this.Model)
            {
                case K6cmModels.CI2:
                    if (currentInput == CurrentInputRanges._0to5A)
                    {
                        currentDecimalPlace = 2;
                    }

                    // These null checks cover calls made while the thresholds are not yet
                    // assigned, such as when the CurrentInputRange setter runs during
                    // deserialization.
                    if (this.CurrentFailureWarning != null)
                    {
                        this.CurrentFailureWarning.DecimalPlace = currentDecimalPlace;
                    }

                    if (this.CurrentFailureCritical != null)
                    {
                        this.CurrentFailureCritical.DecimalPlace = currentDecimalPlace;
                    }

                    break;
                case K6cmModels.VB:
                    currentDecimalPlace = 2;
                    break;
                case K6cmModels.IS:
                    currentDecimalPlace = 3;
                    break;
            }

            if (this.TriggerLevel != null)
            {
                this.TriggerLevel.DecimalPlace = currentDecimalPlace;
            }
        }

        /// <summary>
        /// Reports a warning if the newest status of any quantity for the current model has its
        /// warning flag set. Only the last entry of each list counts, and an empty list gives null
        /// from LastOrDefault, which ?? turns into false.
        /// </summary>
        private bool GetLowerAlarmRaised()
        {
            if (this.Model == K6cmModels.CI2)
            {
                if (this.K6cmStatuses.CurrentStatuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.DegradationLevel1Statuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.DegradationLevel2Statuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
            }
            else if (this.Model == K6cmModels.VB)
            {
                if (this.K6cmStatuses.AccelerationStatuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.VelocityStatuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.MotorTemperatureStatuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.TemperatureGapStatuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
            }
            else if (this.Model == K6cmModels.IS)
            {
                if (this.K6cmStatuses.InsulationResistanceStatuses.LastOrDefault()?.IndividualAlarmResultWarning ?? false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors GetLowerAlarmRaised but reads the critical flag; for example, a VB device whose
        /// newest velocity status is critical returns true even if its acceleration status is not.
        /// </summary>
        private bool GetHigherAlarmRaised()
        {
            if (this.Model == K6cmModels.CI2)
            {
                if (this.K6cmStatuses.CurrentStatuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.DegradationLevel1Statuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.DegradationLevel2Statuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
            }
            else if (this.Model == K6cmModels.VB)
            {
                if (this.K6cmStatuses.AccelerationStatuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.VelocityStatuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.MotorTemperatureStatuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
                else if (this.K6cmStatuses.TemperatureGapStatuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
            }
            else if (this.Model == K6cmModels.IS)
            {
                if (this.K6cmStatuses.InsulationResistanceStatuses.LastOrDefault()?.IndividualAlarmResultCritical ?? false)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion -- 非公開メソッド --
    }
}
