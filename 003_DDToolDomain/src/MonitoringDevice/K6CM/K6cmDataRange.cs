/*
 * Collects register addresses and register counts for a K6CM device, taking each address from the
 * K6cmVariableAddress enumeration so callers refer to registers by name instead of by number. The
 * top-level static fields hold counts that are not compile-time constants. The nested classes
 * group const addresses by settings area: Trigger, Alarm, Assign, first-channel assignment, Output
 * and Display. An Address/Range pair gives a start address plus how many registers to transfer,
 * while the alarm entries give a single base named AddressOffset.
 */
namespace DDTool.Domain.MonitoringDevice.K6CM;

public static class K6cmDataRange
{
    /// <summary>
    /// These counts are plain static fields, not const or readonly, so any code can reassign them
    /// at runtime and every later reader sees the new value, including the Alarm properties below.
    /// </summary>
    public static ushort MajorRevision = 2;
    public static ushort IPAddress = 2;
    public static ushort Command_Param_1 = 1;
    public static ushort MaxMinReset = 1;
    /// <summary>
    /// Per-model element counts: 6 for CI2, 8 for VB and 2 for IS.
    /// </summary>
    public static ushort NumberOfElementCI2 = 6;
    public static ushort NumberOfElementVB = 8;
    public static ushort NumberOfElementIS = 2;

    /// <summary>
    /// 読み書きするレジスタの先頭アドレスとデータ長
    /// </summary>
    public static class ProductCode { public const ushort Address = (ushort)K6cmVariableAddress.ProductCode, Range = 1; }
    public static class SoftwareVersion { public const ushort Address = (ushort)K6cmVariableAddress.SoftwareVersion, Range = 1; }
    public static class SoftwareReset { public const ushort Address = (ushort)K6cmVariableAddress.SoftwareReset, Range = 1; }
    /// <summary>
    /// Each of the three network settings spans two registers, so a transfer starting at Address
    /// must cover Range = 2 registers to get the whole value.
    /// </summary>
    public static class IpAddressLittleEndian { public const ushort Address = (ushort)K6cmVariableAddress.IpAddress, Range = 2; }
    public static class SubnetMaskAddressLittleEndian { public const ushort Address = (ushort)K6cmVariableAddress.SubnetMask, Range = 2; }
    public static class DefaultGatewayAddressLittleEndian { public const ushort Address = (ushort)K6cmVariableAddress.DefaultGateway, Range = 2; }

    /// <summary>
    /// 設定値のレジスタアドレス
    /// </summary>
    public static class Setting
    {
        /// <summary>
        /// Trigger settings are single addresses with no Range. DataRefreshTimes and
        /// DelayMeasureCount map to the MonitoringTime and MonitoringDelayTime enum members, whose
        /// names differ from theirs.
        /// </summary>
        public static class Trigger
        {
            public const ushort TriggerMode = (ushort)K6cmVariableAddress.TriggerMode;
            public const ushort TriggerType = (ushort)K6cmVariableAddress.TriggerType;
            public const ushort TriggerLevel = (ushort)K6cmVariableAddress.TriggerLevel;
            public const ushort DataRefreshTimes = (ushort)K6cmVariableAddress.MonitoringTime;
            public const ushort DelayMeasureCount = (ushort)K6cmVariableAddress.MonitoringDelayTime;
            public const ushort MovingAverageTimesFailureWarning = (ushort)K6cmVariableAddress.DegradationLevel1MATs;
            public const ushort MovingAverageTimesFailureCritical = (ushort)K6cmVariableAddress.DegradationLevel2MATs;
        }

        public static class Alarm
        {
            public const ushort AlarmLatch = (ushort)K6cmVariableAddress.AlarmLatch;
            /// <summary>
            /// These properties are expression-bodied, so each access rereads the outer
            /// K6cmDataRange field rather than keeping a value captured earlier.
            /// </summary>
            public static ushort NumberOfElementCI2 => K6cmDataRange.NumberOfElementCI2;
            public static ushort NumberOfElementVB => K6cmDataRange.NumberOfElementVB;
            public static ushort NumberOfElementIS => K6cmDataRange.NumberOfElementIS;
            /// <summary>
            /// Only the current warning setting exposes both Address and AddressOffset, and both
            /// hold the same value; every other alarm setting below exposes AddressOffset alone.
            /// </summary>
            public static class FailureWarningSetting { public const ushort Address = (ushort)K6cmVariableAddress.CurrentFailureWarning, AddressOffset = Address; }
            public static class FailureCriticalSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.CurrentFailureCritical; }
            public static class DegradationLevel1FailureWarningSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.DegradationLevel1FailureWarning; }
            public static class DegradationLevel1FailureCriticalSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.DegradationLevel1FailureCritical; }
            public static class DegradationLevel2FailureWarningSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.DegradationLevel2FailureWarning; }
            public static class DegradationLevel2FailureCriticalSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.DegradationLevel2FailureCritical; }
            public static class TemperatureGapFailureWarningSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.TemperatureGapFailureWarning; }
            public static class TemperatureGapFailureCriticalSetting { public const ushort AddressOffset = (ushort)K6cmVariableAddress.TemperatureGapFailureCritical; }
        }

        public static class Assign
        {
            public const ushort MachineCircuitTopology = (ushort)K6cmVariableAddress.CircuitTopology;
            public const ushort InverterCircuit = (ushort)K6cmVariableAddress.UsingInverterRange;
            public const ushort IrSpecialMeasurementInverterCircuit = (ushort)K6cmVariableAddress.InverterSpecialMeasurementRange;
        }

        public static class AssignFirstChannel
        {
            public const ushort InputRange = (ushort)K6cmVariableAddress.InputRange;
            /// <summary>
            /// MeasuredValueDisplay resolves to the same DisplayValueType address here and in
            /// Display, so both names refer to one register.
            /// </summary>
            public const ushort MeasuredValueDisplay = (ushort)K6cmVariableAddress.DisplayValueType;
        }

        public static class Output
        {
            public const ushort OutputMethod = (ushort)K6cmVariableAddress.OutputMethod;
        }

        public static class Display
        {
            public const ushort MeasuredValueDisplay = (ushort)K6cmVariableAddress.DisplayValueType;
            public const ushort PowerOnHoursUsageSelection = (ushort)K6cmVariableAddress.UseRunningTime;
            public const ushort TemperatureUnit = (ushort)K6cmVariableAddress.TemperatureUnit;
            public const ushort ClearMaxMinValues = (ushort)K6cmVariableAddress.MaxMinClear;
            /// <summary>
            /// Unlike the other Display members, this is a register count, not an address: a
            /// max/min clear covers one register starting at ClearMaxMinValues.
            /// </summary>
            public const ushort RangeClearMaxMinValues = 1;
        }
    }
}
