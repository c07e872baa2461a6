/*
 * Holds the configuration and live state of a K7GE-MG monitoring device: communication, initial,
 * trigger and alarm settings, logging feature lists and the received status history. Construction
 * builds logging features for eight channels and then the logging target list for the channel
 * count in MaximumCH, and each later MaximumCH assignment rebuilds that target list. Each
 * SetDefaultValuesTo method reports whether any value in its group differed from its default and
 * then writes the defaults regardless. Alarm flags come from the newest device status, and
 * per-feature alarm information combines the two alarm values with a fixed threshold range.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.Domain.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    [DataContract]
    [KnownType(typeof(K7ge))]
    public class K7ge: Entity, IMonitoringDevice, IModbusRtuSlave
    {
        public static readonly int triggerFeaturesMaxLength = 6000;
        /// <summary>
        /// Used by the IpAddress initializer and by SetDefaultValuesToCommunicationSettings, which
        /// compares against these four bytes.
        /// </summary>
        public static readonly byte[] DefaultIpAddress = new byte[] { 192, 168, 127, 254 };
        public static readonly int DefaultSlaveAddress = 1;
        public static readonly int MaxAlarmFeatureTypes = 13;
        public static readonly int MinimumAlarmThreshold = -32761;
        public static readonly int MaximumAlarmThreshold = 32761;
        /// <summary>
        /// Equals MaximumAlarmThreshold, that is 32761.
        /// </summary>
        public static readonly int DefaultAlarmThreshold = MaximumAlarmThreshold;
        /// <summary>
        /// DefaultMaxValue starts at the lowest threshold value and DefaultMinValue at the highest,
        /// the reverse of their names.
        /// </summary>
        public static readonly int DefaultMaxValue = -32761;
        public static readonly int DefaultMinValue = 32761;
        public static readonly TriggerModes defaultTriggerMode = TriggerModes.Continuous;
        public static readonly TriggerClassifications defaultTriggerClassification = TriggerClassifications.Rise;

        [DataMember]
        public K7geModels Model { get; private set; }
        public string ModelName => GetModelName();
        public string Type { get; }

        /// <summary>
        /// Both revisions stay null until SetVersion is called, and Version is empty until then.
        /// </summary>
        [DataMember]
        private uint? MajorRevision { get; set; }
        [DataMember]
        private uint? MinorRevision { get; set; }
        public string Version => GetVersion();
        /// <summary>
        /// Serialized text form of IpAddress, which is not itself a data member, so a deserialized
        /// address is restored through this setter.
        /// </summary>
        [DataMember]
        public string IpAddressText
        {
            get => IpAddress.ToString();
            // On a parse failure the address falls back to K7dd.DefaultIpAddress, not to this
            // class's DefaultIpAddress.
            set => IpAddress = IPAddress.TryParse(value, out IPAddress result) && result != null
                ? IpAddress = result
                : new IPAddress(K7dd.DefaultIpAddress);
        }

        private List<Features> allFeatures = new List<Features>();

        public IPAddress IpAddress { get; set; } = new IPAddress(DefaultIpAddress);
        [DataMember]
        public Models ModelsType { get; set; } = Models.K7GE;
        [DataMember]
        public string CommunicationTestResult { get; set; } = string.Empty;

        /// <summary>
        /// SetDefaultValuesToCommunicationSettings resets this value with DefaultSlaveAddress (1)
        /// instead of Initialize.
        /// </summary>
        [DataMember]
        public QuantityParameter SlaveAddress { get; private set; }
            = new QuantityParameter(Resources.SlaveAddress, 1, 1, 99, 0);
        [DataMember]
        public QuantityParameter MotorStopWatingTime { get; private set; }
            = new QuantityParameter(Resources.MotorStopWatingTime, 10, 0, 299, 0);
        [DataMember]
        public QuantityParameter TimeToWaitToStabilize { get; private set; }
            = new QuantityParameter(Resources.TimeToWaitToStabilize, 60, 0, 99, 0);
        [DataMember]
        public QuantityParameter AlarmValue1 { get; private set; }
            = new QuantityParameter(Resources.AlarmValue1, 200, 0, 999, 1);
        [DataMember]
        public QuantityParameter AlarmValue2 { get; private set; }
            = new QuantityParameter(Resources.AlarmValue2, 10, 0, 999, 1);
        /// <summary>
        /// Replaced by a new, empty instance in InitializeAllLoggingFeaturesAndStatuses.
        /// </summary>
        public K7geStatuses K7geStatuses { get; set; } = new K7geStatuses();

        /// <summary>
        /// Alarm settings completion is not part of this check.
        /// </summary>
        public bool IsBasicSettingsCompleted =>
            IsCommunicationSettingsCompleted && IsInitialSettingsCompleted && IsTriggerSettingsCompleted;
        [DataMember]
        public bool IsCommunicationSettingsCompleted { set; get; }
        [DataMember]
        public bool IsInitialSettingsCompleted { set; get; }
        [DataMember]
        public bool IsTriggerSettingsCompleted { get; set; }
        [DataMember]
        public bool IsAlarmSettingsCompleted { set; get; }
        [DataMember]
        public bool IsIpAddressTextBox { get; set; }
        [DataMember]
        public bool IsEnabledDuplicateAddress { get; set; } = true;
        [DataMember]
        public CurrentInputRanges CurrentInputRange
        {
            get => currentInputRange;
            set => currentInputRange = value;
        }
        [DataMember]
        public SettingChangeProtection SettingChangeProtection
        {
            get => settingChangeProtection;
            set => settingChangeProtection = value;
        }
        [DataMember]
        public AlarmPolarity AlarmPolarity
        {
            get => alarmPolarity;
            set => alarmPolarity = value;
        }
        [DataMember]
        public DrivingTotalUse DrivingTotalUse
        {
            get => drivingTotalUse;
            set => drivingTotalUse = value;
        }
        /// <summary>
        /// Backing field for MaximumCH; its numeric value is used as the channel count for logging
        /// targets and status names.
        /// </summary>
        private MaximumCH maximumCH = MaximumCH.MaximumCH1;
        [DataMember]
        public MaximumCH MaximumCH {
            get => maximumCH;
            set
            {
                maximumCH = value;
                // Rebuilds LoggingTargetFeaturesInfo on every assignment, even when the value is
                // unchanged.
                InitializeLoggingTargetInfo();
            }
        }
        [DataMember]
        public TriggerSignalReverse TriggerSignalReverse
        {
            get => triggerSignalReverse;
            set => triggerSignalReverse = value;
        }
        [DataMember]
        public AverageProcessing AverageProcessing
        {
            get => averageProcessing;
            set => averageProcessing = value;
        }
        [DataMember]
        public K7geLoggingIntervals LoggingInterval { get; set; }
        [DataMember]
        public List<LoggingParameter> AllLoggingFeaturesSource { get; set; }
            = new List<LoggingParameter>();
        [DataMember]
        public List<K7geFeatures> LoggingTargetFeaturesInfo { get; set; } = new List<K7geFeatures>();
        [DataMember]
        public List<LoggingParameter> LoggingTargetFeaturesSource { get; set; }
            = new List<LoggingParameter>();

        /// <summary>
        /// Read-only views over the same lists as the Source properties, so replacing a Source list
        /// changes what these return.
        /// </summary>
        public IReadOnlyList<LoggingParameter> AllLoggingFeatures => AllLoggingFeaturesSource;
        public IReadOnlyList<LoggingParameter> LoggingTargetFeatures => LoggingTargetFeaturesSource;
        public List<System.DateTime> TimeStamps { get; set; } = new List<System.DateTime>();
        public string LowerAlarmExpression => Resources.ComprehensiveAlarm1;
        public string HigherAlarmExpression => Resources.ComprehensiveAlarm2;
        /// <summary>
        /// Reads bit 0 of the newest device status and gives false when no status has been
        /// received.
        /// </summary>
        public bool LowerAlarmRaised
        {
            get
            {
                var status = K7geStatuses.DeviceStatuses.LastOrDefault();
                return status?.ComprehensiveAlarm1 ?? false;
            }
        }
        /// <summary>
        /// Reads bit 1 of the newest device status and gives false when no status has been
        /// received.
        /// </summary>
        public bool HigherAlarmRaised
        {
            get
            {
                var status = K7geStatuses.DeviceStatuses.LastOrDefault();
                return status?.ComprehensiveAlarm2 ?? false;
            }
        }
        /// <summary>
        /// This device never reports a blinking indicator.
        /// </summary>
        public bool AlarmIndicatorBlinking => false;
        public bool IsDisconnected { get; set; }


        /// <summary>
        /// The order matters: InitializeLoggingTargetInfo reads MaximumCH, which is MaximumCH1 at
        /// this point because nothing has been assigned yet.
        /// </summary>
        public K7ge(K7geModels model = K7geModels.MG) : base(System.Guid.NewGuid())
        {
            Model = model;
            InitializeAllLoggingFeaturesAndStatuses();
            InitializeLoggingTargetInfo();
        }

        /// <summary>
        /// Returns true if the IP address or slave address differed from its default before the
        /// reset, and writes both defaults in every case.
        /// </summary>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            var updated = false;
            if (!IpAddress.GetAddressBytes().SequenceEqual(DefaultIpAddress)
                || SlaveAddress.Value != DefaultSlaveAddress)
            {
                updated = true;
            }
            IpAddress = new IPAddress(DefaultIpAddress);
            SlaveAddress.SetValue(DefaultSlaveAddress);
            return updated;
        }

        public void SetVersion(uint majorRevision, uint minorRevision)
        {
            MajorRevision = majorRevision;
            MinorRevision = minorRevision;
        }

        public bool SetDefaultValuesToInitialSettings()
        {
            var updated = false;
            // The comparison must come before the assignments below, because afterwards every
            // value equals its default.
            if (AlarmPolarity != AlarmPolarity.AlarmPolarityNO
                || MaximumCH != MaximumCH.MaximumCH1
                || SettingChangeProtection != SettingChangeProtection.SettingChangeProtectionOFF
                || DrivingTotalUse != DrivingTotalUse.DrivingTotalUseOFF)
            {
                updated = true;
            }
            AlarmPolarity = AlarmPolarity.AlarmPolarityNO;
            // Assigning MaximumCH here also rebuilds LoggingTargetFeaturesInfo through its setter.
            MaximumCH = MaximumCH.MaximumCH1;
            SettingChangeProtection = SettingChangeProtection.SettingChangeProtectionOFF;
            DrivingTotalUse = DrivingTotalUse.DrivingTotalUseOFF;
            return updated;
        }

        public bool SetDefaultValuesToTriggerSettings()
        {
            bool updated = false;
            // Trigger defaults compare the two times against each parameter's InitialValue, which
            // Initialize then restores.
            if (AverageProcessing != AverageProcessing.AverageProcessingOFF
                || TriggerSignalReverse != TriggerSignalReverse.TriggerSignalReverseOFF
                || MotorStopWatingTime.Value != MotorStopWatingTime.InitialValue
                || TimeToWaitToStabilize.Value != TimeToWaitToStabilize.InitialValue)
            {
                updated = true;
            }
            AverageProcessing = AverageProcessing.AverageProcessingOFF;
            TriggerSignalReverse = TriggerSignalReverse.TriggerSignalReverseOFF;
            MotorStopWatingTime.Initialize();
            TimeToWaitToStabilize.Initialize();
            return updated;
        }
        public bool SetDefaultValuesToAlarmSettings()
        {
            var updated = false;
            if (AlarmValue1.Value != AlarmValue1.InitialValue
                || AlarmValue2.Value != AlarmValue2.InitialValue)
            {
                updated = true;
            }
            AlarmValue1.Initialize();
            AlarmValue2.Initialize();
            return updated;
        }
        /// <summary>
        /// Returns true only when the product code is exactly one of the two accepted four-word
        /// sequences; any other length or word gives false.
        /// </summary>
        internal static bool IsK7geMg(ushort[] productCodes)
        {
            // Productcode in the before manufacturing of REV.: 1108, 38708, 26425, 8448
            // Productcode of Rev.A： 1108, 38708, 26425, 14336
            ushort[] productCodeBeforeRevA = new ushort[4] { 1108, 38708, 26425, 8448 };
            ushort[] productCodeRevA = new ushort[4] { 1108, 38708, 26425, 14336 };
            return productCodes.SequenceEqual(productCodeBeforeRevA) || productCodes.SequenceEqual(productCodeRevA);
        }
        /// <summary>
        /// Only MG has a name; any other model gives an empty string.
        /// </summary>
        private string GetModelName() => Model switch
        {
            K7geModels.MG => "K7GE-MG",
            _ => string.Empty
        };
        private string GetVersion()
        {
            // Empty unless both revisions are set, so SetVersion(2, 5) gives "2.5".
            if (!MajorRevision.HasValue || !MinorRevision.HasValue) return string.Empty;
            return $"{MajorRevision}.{MinorRevision}";
        }

        /// <summary>
        /// Clears timestamps and statuses and fills both logging lists with one entry per channel
        /// for all eight channels, whatever MaximumCH holds.
        /// </summary>
        public void InitializeAllLoggingFeaturesAndStatuses()
        {
            TimeStamps = new List<System.DateTime>();
            AllLoggingFeaturesSource = new List<LoggingParameter>();
            LoggingTargetFeaturesSource = new List<LoggingParameter>();
            // With 8 channels, GetAllLoggingFeatures returns ids 0, 2, 4 up to 14.
            foreach (K7geFeatures features in K7geFeaturesSource.GetAllLoggingFeatures(8))
            {
                var loggingFeatures = new LoggingParameter(features)
                {
                    DecimalPlace = GetDecimalPlace(features)
                };
                AllLoggingFeaturesSource.Add(loggingFeatures);
                LoggingTargetFeaturesSource.Add(loggingFeatures);
            }
            K7geStatuses = new K7geStatuses();
        }

        public void InitializeLoggingTargetInfo()
        {
            // The null check covers the case where the MaximumCH setter runs before this list has
            // been assigned.
            if (LoggingTargetFeaturesInfo == null) LoggingTargetFeaturesInfo = new List<K7geFeatures>();
            LoggingTargetFeaturesInfo.Clear();
            // For example, a MaximumCH whose numeric value is 3 gives the features CH1 to CH3,
            // with ids 0, 2 and 4.
            foreach (K7geFeatures features in K7geFeaturesSource.GetAllLoggingFeatures((short)MaximumCH))
            {
                LoggingTargetFeaturesInfo.Add(features);
            }
        }

        /// <summary>
        /// Lists the seven device status names first, then the measurement status names for each
        /// channel from 1 to the MaximumCH count in turn.
        /// </summary>
        public List<string> GetLoggingTargetStatusNames()
        {
            var statusNames = new List<string>();
            foreach(var systemStatusName in DeviceStatus.GetStatusDetailNames())
            {
                statusNames.Add(new string(systemStatusName));
            }
            for (int i = 1; i <= (short)MaximumCH; i++)
            {
                foreach (var measureStatusName in MeasureStatus.GetStatusDetailNames(i))
                {
                    statusNames.Add(new string(measureStatusName));
                }
            }
            return statusNames;
        }

        /// <summary>
        /// Gives one decimal place to features whose symbol body contains the CH marker, which
        /// covers every channel measurement feature built by K7geFeaturesSource, and zero
        /// otherwise, including null.
        /// </summary>
        public int GetDecimalPlace(IFeatures features)
        {
            if (features == null)
            {
                return 0;
            }
            if (features.Symbol.Body.Contains(K7geFeaturesSource.CH))
            {
                return 1;
            }
            return 0;
        }
        private DDTool.Domain.MonitoringDevice.K7DD.Settings.CurrentInputRanges currentInputRange;
        private DDTool.Domain.MonitoringDevice.K7GE.Settings.SettingChangeProtection settingChangeProtection;
        private DDTool.Domain.MonitoringDevice.K7GE.Settings.AlarmPolarity alarmPolarity;
        private DDTool.Domain.MonitoringDevice.K7GE.Settings.DrivingTotalUse drivingTotalUse;
        private DDTool.Domain.MonitoringDevice.K7GE.Settings.TriggerSignalReverse triggerSignalReverse;
        private DDTool.Domain.MonitoringDevice.K7GE.Settings.AverageProcessing averageProcessing;

        /// <summary>
        /// Returns null for a null feature; otherwise the alarm is always classified as Upper and
        /// uses the current alarm values and the fixed range of -32761 to 32761.
        /// </summary>
        public AlarmInfo GetAlarmInfo(IFeatures feature)
        {
            if (feature == null) return null;
            int value1 = AlarmValue1.Value;
            int value2 = AlarmValue2.Value;
            return new AlarmInfo(feature, GetDecimalPlace(feature), AlarmClassifications.Upper,
                value1, value2, MinimumAlarmThreshold, MaximumAlarmThreshold);
        }
    }
}
