/*
 * Models one metering device of this kind for the configuration tool: its Ethernet addresses,
 * wiring (phase-and-wire type plus circuits A to D), CT and voltage selections, tariff and
 * conversion settings, and the measurement and logging-parameter lists derived from them. Changing
 * the wiring or a circuit on/off value goes through setters that rebuild the feature lists, reset
 * logging targets to their defaults and clear time stamps and statuses, so those derived lists
 * always match the current wiring. Static helpers map a wiring type to the circuits it permits,
 * their CT labels and their numbering. The SetDefaultValuesTo methods reset one settings group
 * each and report whether anything differed.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Ethernet;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using DDTool.Domain.Properties;
using System.Runtime.Serialization;
using System.Net;

namespace DDTool.Domain.MonitoringDevice.KM
{
    [DataContract(Namespace = "")]
    public class Km : PasswordProtectableDevice, IMonitoringDevice, IEthernetDevice
    {
        /// <summary>
        /// These three arrays are shared by every instance: the address properties start out
        /// referencing them, and the DefaultBytesOf properties return them, so writing into an
        /// element changes the default everywhere.
        /// </summary>
        private static readonly byte[] defaultBytesOfIpAddress = [192, 168, 250, 50];
        private static readonly byte[] defaultBytesOfSubnetmask = [255, 255, 255, 0];
        private static readonly byte[] defaultBytesOfDefaultGateway = [0, 0, 0, 0];
        /// <summary>
        /// Compared as a whole ordered sequence by IsKm.
        /// </summary>
        private static readonly ushort[] productCodes = [1109, 1073, 1833, 12544];
        private static readonly PhaseAndWireTypes defaultPhaseAndWireType = PhaseAndWireTypes._3P4W;
        private static readonly TariffOnOff defaultTariffOnOff = TariffOnOff.On;
        private static readonly string defaultConversionDisplayUnits = "g-CO2";
        /// <summary>
        /// Backing store for ConversionDisplayUnits, starting at the default text so the property
        /// is never null.
        /// </summary>
        private string conversionDisplayUnits = DDTool.Domain.MonitoringDevice.KM.Km.defaultConversionDisplayUnits;

        public static readonly int EtherLinkupTimeAfterReset = 10000;
        public static readonly IReadOnlyList<string> SelectableUnitIds = ["01", "02", "03", "04"];

        [DataMember]
        public Models ModelsType { get; set; } 
            = Models.KM;

        [DataMember]
        public byte[] IpAddressBytes { get; set; }
            = defaultBytesOfIpAddress;

        [DataMember]
        public byte[] SubnetMaskBytes { get; set; }
            = defaultBytesOfSubnetmask;

        [DataMember]
        public byte[] DefaultGatewayBytes { get; set; }
            = defaultBytesOfDefaultGateway;

        /// <summary>
        /// Kept private but marked as a data member so the revision survives serialization;
        /// GetVersion needs both revisions set.
        /// </summary>
        [DataMember]
        private uint? MajorRevision { get; set; }

        [DataMember]
        private uint? MinorRevision { get; set; }

        public string Version 
            => this.GetVersion();

        [DataMember]
        public KmModels Model { get; set; }

        public string ModelName 
            => this.GetModelName();

        public string Type { get; }

        public byte[] DefaultBytesOfIpAddress 
            => defaultBytesOfIpAddress;

        public byte[] DefaultBytesOfSubnetmask 
            => defaultBytesOfSubnetmask;

        public byte[] DefaultBytesOfDefaultGateway 
            => defaultBytesOfDefaultGateway;

        public IPAddress IpAddress
        {
            // The IPAddress constructor reads four bytes as IPv4 and sixteen as IPv6, and throws
            // for any other length.
            get => new(this.IpAddressBytes);

            set => this.IpAddressBytes = value.GetAddressBytes();
        }

        public string IpAddressText 
            => this.IpAddress.ToString();

        [DataMember]
        public bool IsCommunicationSettingsCompleted { get; set; }

        [DataMember]
        public bool IsInitialSettingsCompleted { get; set; }

        [DataMember]
        public bool IsTriggerSettingsCompleted { get; set; }

        /// <summary>
        /// True only when all three persisted flags are set; the alarm flag is not part of it.
        /// </summary>
        public bool IsBasicSettingsCompleted 
            => this.IsCommunicationSettingsCompleted && this.IsInitialSettingsCompleted && this.IsTriggerSettingsCompleted;

        /// <summary>
        /// Excluded from serialization, so this flag is not kept across a save and load.
        /// </summary>
        [IgnoreDataMember]
        public bool IsAlarmSettingsCompleted { get; set; }

        /// <summary>
        /// Private serialized store, so deserialization restores the wiring without running the
        /// public setter's resets.
        /// </summary>
        [DataMember]
        private PhaseAndWireTypes PhaseAndWireTypeSource { get; set; }
            = defaultPhaseAndWireType;

        public PhaseAndWireTypes PhaseAndWireType
        {
            get
            {
                return this.PhaseAndWireTypeSource;
            }

            set
            {
                // Assigning the same value returns early, keeping the user's logging targets and
                // collected time stamps.
                if (this.PhaseAndWireTypeSource == value)
                {
                    return;
                }

                // The new value must be stored first, because OffCircuits and the rebuild below
                // both read it.
                this.PhaseAndWireTypeSource = value;
                // Circuits B to D are switched off before the rebuild, since a circuit permitted
                // by the old wiring may not be permitted by the new one; for example, moving from
                // _1P2W to _3P4W leaves only circuit A.
                this.OffCircuits();
                this.InitializeFeaturesAndStatuses();
                // Logging targets go back to the defaults for the new feature set, dropping any
                // earlier selection.
                this.InitializeLoggingTargetInfo();
            }
        }

        public bool CircuitBCanBeEnabled 
            => DDTool.Domain.MonitoringDevice.KM.Km.GetCircuitBCanBeEnabled(this.PhaseAndWireType);

        /// <summary>
        /// Private serialized store; the public property below adds the change guard and the
        /// rebuild.
        /// </summary>
        [DataMember]
        private CircuitOnOff CircuitBOnOffSource { get; set; }

        public CircuitOnOff CircuitBOnOff
        {
            get
            {
                return this.CircuitBOnOffSource;
            }

            set
            {
                // An unchanged value causes no rebuild.
                if (this.CircuitBOnOffSource == value)
                {
                    return;
                }
                else if (value == CircuitOnOff.On && !this.CircuitBCanBeEnabled)
                {
                    // Turning the circuit on is silently ignored when the current wiring does not
                    // permit it, for example under _3P4W; turning it off is always accepted.
                    return;
                }

                this.CircuitBOnOffSource = value;
                // The current and other measurement lists depend on which circuits are on, so they
                // are rebuilt and the logging targets reset.
                this.InitializeFeaturesAndStatuses();
                this.InitializeLoggingTargetInfo();
            }
        }

        public bool CircuitCCanBeEnabled 
            => DDTool.Domain.MonitoringDevice.KM.Km.GetCircuitCCanBeEnabled(this.PhaseAndWireType);

        [DataMember]
        private CircuitOnOff CircuitCOnOffSource { get; set; }

        public CircuitOnOff CircuitCOnOff
        {
            get
            {
                return this.CircuitCOnOffSource;
            }

            set
            {
                // Same guard and rebuild as circuit B, using the circuit C permission table.
                if (this.CircuitCOnOffSource == value)
                {
                    return;
                }
                else if (value == CircuitOnOff.On && !this.CircuitCCanBeEnabled)
                {
                    return;
                }

                this.CircuitCOnOffSource = value;
                this.InitializeFeaturesAndStatuses();
                this.InitializeLoggingTargetInfo();
            }
        }

        public bool CircuitDCanBeEnabled 
            => DDTool.Domain.MonitoringDevice.KM.Km.GetCircuitDCanBeEnabled(this.PhaseAndWireType);

        [DataMember]
        private CircuitOnOff CircuitDOnOffSource { get; set; }

        public CircuitOnOff CircuitDOnOff
        {
            get
            {
                return this.CircuitDOnOffSource;
            }

            set
            {
                // Same guard and rebuild as circuit B, using the circuit D permission table.
                if (this.CircuitDOnOffSource == value)
                {
                    return;
                }
                else if (value == CircuitOnOff.On && !this.CircuitDCanBeEnabled)
                {
                    return;
                }

                this.CircuitDOnOffSource = value;
                this.InitializeFeaturesAndStatuses();
                this.InitializeLoggingTargetInfo();
            }
        }

        [DataMember]
        public CtTypes CircuitACtType { get; set; }

        [DataMember]
        public CtTypes CircuitBCtType { get; set; }

        [DataMember]
        public CtTypes CircuitCCtType { get; set; }

        [DataMember]
        public CtTypes CircuitDCtType { get; set; }

        [DataMember]
        public VoltageSelectedTypes CircuitAVoltageSelectedType { get; set; }

        [DataMember]
        public VoltageSelectedTypes CircuitBVoltageSelectedType { get; set; }

        [DataMember]
        public VoltageSelectedTypes CircuitCVoltageSelectedType { get; set; }

        [DataMember]
        public VoltageSelectedTypes CircuitDVoltageSelectedType { get; set; }

        [DataMember]
        public CurrentTariffs CurrentTariff { get; set; }

        [DataMember]
        public QuantityParameter VtRatio { get; private set; }
            = new QuantityParameter(Resources.VtRatio, 100, 100, 99999, 2);

        [DataMember]
        public TariffOnOff TariffOnOff { get; set; }
            = defaultTariffOnOff;

        [DataMember]
        public QuantityParameter ConversionFactor { get; private set; }
            = new QuantityParameter(Resources.ConversionFactor, 10000, 0, 99999, 3);

        /// <summary>
        /// Serialized through this property, so a stored null is restored as the default text.
        /// </summary>
        [DataMember]
        public string ConversionDisplayUnits
        {
            get
            {
                return this.conversionDisplayUnits;
            }
            set
            {
                // Null resets to the default units rather than being stored.
                if (value is null)
                {
                    this.conversionDisplayUnits = DDTool.Domain.MonitoringDevice.KM.Km.defaultConversionDisplayUnits;
                    return;
                }
                else if (10 < value.Length)
                {
                    // Text longer than ten characters is ignored and the previous value kept; for
                    // example, an eleven-character string leaves the units unchanged, while an
                    // empty string is accepted.
                    return;
                }

                this.conversionDisplayUnits = value;
            }
        }

        [DataMember]
        public KmLoggingIntervals LoggingInterval { get; set; } 
            = KmLoggingIntervals._5Seconds;

        /// <summary>
        /// This device raises no level alarms, so the alarm-related members return fixed empty or
        /// false values.
        /// </summary>
        public string LowerAlarmExpression
            => string.Empty;

        public string HigherAlarmExpression
            => string.Empty;

        public bool LowerAlarmRaised
            => false;

        public bool HigherAlarmRaised
            => false;

        public bool AlarmIndicatorBlinking
            => false;

        /// <summary>
        /// Not serialized; it is rebuilt from the wiring by InitializeFeaturesAndStatuses.
        /// </summary>
        private List<KmMeasurements> allFeatures = [];

        public IReadOnlyList<KmMeasurements> AllFeatures
            => this.allFeatures;

        [DataMember]
        public List<KmMeasurements> LoggingTargetFeaturesInfo { get; set; } 
            = [];

        [DataMember]
        private List<LoggingParameter> AllLoggingFeaturesSource { get; set; } 
            = [];

        public IReadOnlyList<LoggingParameter> AllLoggingFeatures 
            => this.AllLoggingFeaturesSource;

        /// <summary>
        /// A new list is built on every read, in the order of AllLoggingFeatures, keeping each
        /// parameter whose Features equals some target entry converted to Features; target entries
        /// with no matching parameter simply drop out.
        /// </summary>
        public IReadOnlyList<LoggingParameter> LoggingTargetFeatures 
            => this.AllLoggingFeaturesSource.Where(s => this.LoggingTargetFeaturesInfo.Any(i => (Features)i == s.Features)).ToList();

        public List<DateTime> TimeStamps { get; set; } 
            = [];

        public KmStatuses KmStatuses { get; set; } 
            = new();

        public bool IsDisconnected { get; set; }

        /// <summary>
        /// Model is set first, and the feature lists must be built before the logging targets,
        /// because InitializeLoggingTargetInfo selects from AllFeatures.
        /// </summary>
        public Km(KmModels model = KmModels.PM)
            : base(Guid.NewGuid(), 1)
        {
            this.Model = model;
            this.InitializeFeaturesAndStatuses();
            this.InitializeLoggingTargetInfo();
        }

        /// <summary>
        /// Rebuilds the feature list in a fixed order (voltage, then current, then other
        /// measurements) from the wiring and circuit states, then creates one logging parameter per
        /// feature. It does not touch LoggingTargetFeaturesInfo, so callers that change wiring also
        /// call InitializeLoggingTargetInfo.
        /// </summary>
        public void InitializeFeaturesAndStatuses()
        {
            this.allFeatures = [];
            this.allFeatures.AddRange(KmFeaturesSource.GetVoltageMeasurements(this.PhaseAndWireType));
            this.allFeatures.AddRange(KmFeaturesSource.GetCurrentMeasurements(this.PhaseAndWireType, this.CircuitBOnOff, this.CircuitCOnOff, this.CircuitDOnOff));
            this.allFeatures.AddRange(KmFeaturesSource.GetOtherMeasurements(this.PhaseAndWireType, this.CircuitBOnOff, this.CircuitCOnOff, this.CircuitDOnOff));

            // Replaced with a new list rather than cleared, so a list obtained earlier through
            // AllLoggingFeatures keeps its old contents.
            this.AllLoggingFeaturesSource = [];

            foreach (KmMeasurements features in this.AllFeatures)
            {
                this.AllLoggingFeaturesSource.Add(
                    new LoggingParameter(features)
                    { 
                        DecimalPlace = Domain.MonitoringDevice.KM.KmFeaturesSource.GetDecimalPlace(features) 
                    }
                );
            }

            // Collected time stamps and statuses belong to the old feature set, so they are
            // discarded.
            this.TimeStamps = [];
            this.KmStatuses = new();
        }

        private void InitializeLoggingTargetInfo()
        {
            // Chooses from the current AllFeatures those that KmFeaturesSource marks as default
            // logging targets.
            this.LoggingTargetFeaturesInfo = [.. this.AllFeatures.Where(KmFeaturesSource.IsDefaultLoggingTarget)];
        }

        /// <summary>
        /// Circuit B is permitted only for the two _1P2W variants.
        /// </summary>
        private static bool GetCircuitBCanBeEnabled(PhaseAndWireTypes phaseAndWireType)
        {
            return phaseAndWireType is PhaseAndWireTypes._1P2W or PhaseAndWireTypes._1P2W2;
        }

        /// <summary>
        /// Circuit C is permitted for every wiring type listed except _3P4W.
        /// </summary>
        private static bool GetCircuitCCanBeEnabled(PhaseAndWireTypes phaseAndWireType)
        {
            return phaseAndWireType is PhaseAndWireTypes._1P2W or PhaseAndWireTypes._1P3W or PhaseAndWireTypes._3P3W or PhaseAndWireTypes._1P2W2 or PhaseAndWireTypes._1P3W2;
        }

        /// <summary>
        /// Circuit D is permitted for _1P2W, _1P2W2 and _1P3W2.
        /// </summary>
        private static bool GetCircuitDCanBeEnabled(PhaseAndWireTypes phaseAndWireType)
        {
            return phaseAndWireType is PhaseAndWireTypes._1P2W or PhaseAndWireTypes._1P2W2 or PhaseAndWireTypes._1P3W2;
        }

        /// <summary>
        /// Circuit A is always present; it uses three CTs under _3P4W, one under the _1P2W variants
        /// and two under the three-wire types. Any value not listed returns empty text.
        /// </summary>
        public static string GetCtExpressionForCircuitA(PhaseAndWireTypes phaseAndWireType)
        {
            if (phaseAndWireType is PhaseAndWireTypes._3P4W)
            {
                return "CT1, CT2, CT3";
            }
            else if (phaseAndWireType is PhaseAndWireTypes._1P2W or PhaseAndWireTypes._1P2W2)
            {
                return "CT1";
            }
            else if (phaseAndWireType is PhaseAndWireTypes._1P3W or PhaseAndWireTypes._3P3W or PhaseAndWireTypes._1P3W2)
            {
                return "CT1, CT2";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the _1P2W variants give circuit B a CT, which is CT2.
        /// </summary>
        public static string GetCtExpressionForCircuitB(PhaseAndWireTypes phaseAndWireType)
        {
            if (phaseAndWireType is PhaseAndWireTypes._3P4W or PhaseAndWireTypes._1P3W or PhaseAndWireTypes._3P3W or PhaseAndWireTypes._1P3W2)
            {
                return string.Empty;
            }
            else if (phaseAndWireType is PhaseAndWireTypes._1P2W or PhaseAndWireTypes._1P2W2)
            {
                return "CT2";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Circuit C follows A's inputs: CT3 when A uses only CT1 or CT1 and CT2 under _1P3W2, and
        /// CT3 and CT4 under _1P3W or _3P3W, where it is a second two-CT circuit.
        /// </summary>
        public static string GetCtExpressionForCircuitC(PhaseAndWireTypes phaseAndWireType)
        {
            if (phaseAndWireType is PhaseAndWireTypes._3P4W)
            {
                return string.Empty;
            }
            else if (phaseAndWireType is PhaseAndWireTypes._1P2W 
                || phaseAndWireType is PhaseAndWireTypes._1P2W2
                || phaseAndWireType is PhaseAndWireTypes._1P3W2)
            {
                return "CT3";
            }
            else if (phaseAndWireType is PhaseAndWireTypes._1P3W or PhaseAndWireTypes._3P3W)
            {
                return "CT3, CT4";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// CT4 is returned exactly for the wiring types that GetCircuitDCanBeEnabled permits.
        /// </summary>
        public static string GetCtExpressionForCircuitD(PhaseAndWireTypes phaseAndWireType)
        {
            if (phaseAndWireType is PhaseAndWireTypes._3P4W or PhaseAndWireTypes._1P3W or PhaseAndWireTypes._3P3W)
            {
                return string.Empty;
            }
            else if (phaseAndWireType is PhaseAndWireTypes._1P2W
                || phaseAndWireType is PhaseAndWireTypes._1P2W2
                || phaseAndWireType is PhaseAndWireTypes._1P3W2)
            {
                return "CT4";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The voltage selection applies only to the wiring types with a 2 suffix.
        /// </summary>
        public static bool VoltageSelectedEnabled(PhaseAndWireTypes phaseAndWireType)
        {
            return phaseAndWireType is PhaseAndWireTypes._1P2W2 or PhaseAndWireTypes._1P3W2;
        }

        /// <summary>
        /// Returns four entries, always in the order A, B, C, D. A is always valid and numbered 1,
        /// each further permitted circuit takes the next number, and circuits that are not
        /// permitted get a null number. For example, _1P3W gives A=1, B=null, C=2, D=null, while
        /// _1P2W gives 1, 2, 3, 4.
        /// </summary>
        public static List<(string circuitMark, bool isValid, byte? number)> GetValidCircuitInfos(PhaseAndWireTypes phaseAndWireType)
        {
            var validCircuitInfos = new List<(string circuitMark, bool isValid, byte? number)>();
            byte count = 1;

            validCircuitInfos.Add(("A", true, count));
            count++;

            bool isValid = DDTool.Domain.MonitoringDevice.KM.Km.GetCircuitBCanBeEnabled(phaseAndWireType);
            if (isValid)
            {
                validCircuitInfos.Add(("B", isValid, count));
                count++;
            }
            else
            {
                validCircuitInfos.Add(("B", isValid, null));
            }

            isValid = DDTool.Domain.MonitoringDevice.KM.Km.GetCircuitCCanBeEnabled(phaseAndWireType);
            if (isValid)
            {
                validCircuitInfos.Add(("C", isValid, count));
                count++;
            }
            else
            {
                validCircuitInfos.Add(("C", isValid, null));
            }

            isValid = DDTool.Domain.MonitoringDevice.KM.Km.GetCircuitDCanBeEnabled(phaseAndWireType);
            if (isValid)
            {
                validCircuitInfos.Add(("D", isValid, count));
                count++;
            }
            else
            {
                validCircuitInfos.Add(("D", isValid, null));
            }

            return validCircuitInfos;
        }

        /// <summary>
        /// Each raised flag adds its title and explanatory text joined by a newline, in a fixed
        /// order; with no flags raised the list is empty.
        /// </summary>
        public static List<string> GetAlarmMessages(KmStatus status)
        {
            var messages = new List<string>();

            if (status.VrOpenPhaseWarning)
            {
                messages.Add(Resources.VrOpenPhaseWarning + Environment.NewLine + Resources.MessageForVrOpenPhaseWarning);
            }

            if (status.VsOpenPhaseWarning)
            {
                messages.Add(Resources.VsOpenPhaseWarning + Environment.NewLine + Resources.MessageForVsOpenPhaseWarning);
            }

            if (status.VtOpenPhaseWarning)
            {
                messages.Add(Resources.VtOpenPhaseWarning + Environment.NewLine + Resources.MessageForVtOpenPhaseWarning);
            }

            if (status.InputFrequencyWarning)
            {
                messages.Add(Resources.InputFrequencyWarning + Environment.NewLine + Resources.MessageForInputFrequencyWarning);
            }

            if (status.PhaseSequeceWarning)
            {
                messages.Add(Resources.PhaseSequeceWarning + Environment.NewLine + Resources.MessageForPhaseSequeceWarning);
            }

            if (status.NegativeActivePowerWarning)
            {
                messages.Add(Resources.NegativeActivePowerWarning + Environment.NewLine + Resources.MessageForNegativeActivePowerWarning);
            }

            return messages;
        }

        /// <summary>
        /// Nothing is reset for communication settings, so this always reports no change.
        /// </summary>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            return false;
        }

        public bool SetDefaultValuesToInitialSettings()
        {
            // Whether anything differs is evaluated before any reset, because after the
            // assignments below it would always be false.
            bool changed = this.PhaseAndWireType != defaultPhaseAndWireType
                || this.CircuitBOnOff != CircuitOnOff.Off
                || this.CircuitCOnOff != CircuitOnOff.Off
                || this.CircuitDOnOff != CircuitOnOff.Off
                || this.CircuitACtType != CtTypes._0to5A
                || this.CircuitBCtType != CtTypes._0to5A
                || this.CircuitCCtType != CtTypes._0to5A
                || this.CircuitDCtType != CtTypes._0to5A
                || this.CircuitAVoltageSelectedType != VoltageSelectedTypes.V_R
                || this.CircuitBVoltageSelectedType != VoltageSelectedTypes.V_R
                || this.CircuitCVoltageSelectedType != VoltageSelectedTypes.V_R
                || this.CircuitDVoltageSelectedType != VoltageSelectedTypes.V_R
                || this.VtRatio.Value != this.VtRatio.InitialValue;

            // The wiring is reset first, because its setter turns circuits off on a change; the
            // circuit assignments that follow are then often no-ops and trigger no second rebuild.
            this.PhaseAndWireType = defaultPhaseAndWireType;
            this.CircuitBOnOff = CircuitOnOff.Off;
            this.CircuitCOnOff = CircuitOnOff.Off;
            this.CircuitDOnOff = CircuitOnOff.Off;
            this.CircuitACtType = CtTypes._0to5A;
            this.CircuitBCtType = CtTypes._0to5A;
            this.CircuitCCtType = CtTypes._0to5A;
            this.CircuitDCtType = CtTypes._0to5A;
            this.CircuitAVoltageSelectedType = VoltageSelectedTypes.V_R;
            this.CircuitBVoltageSelectedType = VoltageSelectedTypes.V_R;
            this.CircuitCVoltageSelectedType = VoltageSelectedTypes.V_R;
            this.CircuitDVoltageSelectedType = VoltageSelectedTypes.V_R;
            // When nothing differed, no setter above reaches its rebuild, so the feature lists and
            // logging targets are left as they were.
            this.VtRatio.Initialize();

            return changed;
        }

        public bool SetDefaultValuesToTriggerSettings()
        {
            // As with the initial settings, the comparison is made before anything is reset.
            bool changed = this.TariffOnOff != defaultTariffOnOff
                || this.CurrentTariff != CurrentTariffs.T1
                || this.ConversionFactor.Value != this.ConversionFactor.InitialValue
                || this.ConversionDisplayUnits != DDTool.Domain.MonitoringDevice.KM.Km.defaultConversionDisplayUnits;

            this.TariffOnOff = defaultTariffOnOff;
            this.CurrentTariff = CurrentTariffs.T1;
            this.ConversionFactor.Initialize();
            // Goes through the setter; the default text is well under the ten-character limit, so
            // it is always accepted.
            this.ConversionDisplayUnits = DDTool.Domain.MonitoringDevice.KM.Km.defaultConversionDisplayUnits;

            return changed;
        }

        public void SetVersion(uint majorRevision, uint minorRevision)
        {
            this.MajorRevision = majorRevision;
            this.MinorRevision = minorRevision;
        }

        /// <summary>
        /// Both revisions are needed; before SetVersion has run the text is empty. Numbers are not
        /// padded, so major 1 and minor 12 give "1.12".
        /// </summary>
        private string GetVersion()
        {
            if (this.MajorRevision.HasValue && this.MinorRevision.HasValue)
            {
                return $"{this.MajorRevision}.{this.MinorRevision}";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the PM model has a display name; any other value gives empty text.
        /// </summary>
        private string GetModelName()
        {
            switch (this.Model)
            {
                case KmModels.PM:
                    return "KM-PM";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only the conversion measurement takes the user-set display units; every other
        /// measurement gets null.
        /// </summary>
        public string? GetMeasurementsUnitsIfNeeded(IFeatures measurements)
        {
            return KmFeaturesSource.Conv == measurements.Symbol.Body ?
                this.ConversionDisplayUnits : null;
        }

        /// <summary>
        /// Uses the public setters, so each circuit that was on triggers its own rebuild; Off
        /// always passes the permission guard.
        /// </summary>
        private void OffCircuits()
        {
            this.CircuitBOnOff = CircuitOnOff.Off;
            this.CircuitCOnOff = CircuitOnOff.Off;
            this.CircuitDOnOff = CircuitOnOff.Off;
        }

        /// <summary>
        /// Matches only when the codes have the same length and the same order as the stored list;
        /// the same codes in a different order do not match.
        /// </summary>
        internal static bool IsKm(ushort[] productCodes)
        {
            return productCodes.SequenceEqual(DDTool.Domain.MonitoringDevice.KM.Km.productCodes);
        }
    }
}
