/*
 * Register addresses grouped by high byte; members without a value take the previous one plus one,
 * so DelayCount to Hysteresis are 0x0100 to 0x0103 and WiringType to FeatureCalculationCycle are
 * 0x0301 to 0x0304.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum K7ddVariableAddress
    {
        DeviceStatus = 0x0000,

        LogStatus = 0x0070,
        MonitoringFeature_0_Ch1 = 0x0080,
        DelayCount = 0x0100,
        MeasureCount,
        TriggerLevel,
        Hysteresis,

        MonitoringType = 0x0300,
        WiringType,
        CurrentInputRange,
        VoltageInputRange,
        FeatureCalculationCycle,

        TriggerMode = 0x0400,
        TriggerClassification,
        TriggerSource,

        FeatureAlarmClassification_0 = 0x0600,

        MonitoringFeatureSetting_0 = 0x0700,

        MeasureStatus = 0x1000,
        MonitoringStatus,
        FeatureCurrentValue_0 = 0x1010,

        FeatureHigherAlarmThreshold_0_Ch1 = 0x1300,
        FeatureLowerAlarmThreshold_0_Ch1,

        FeatureValueMin_0 = 0x1900,
        FeatureValueMax_0,

        /// <summary>
        /// LogA_V_RMS_Ch1 through LogA_PF count on as 0x2201 to 0x2205, and LogB_Feature_0_Ch1
        /// after TriggerCounter is 0x2281.
        /// </summary>
        LogA_TriggerSignal = 0x2200,
        LogA_V_RMS_Ch1,
        LogA_I_RMS_Ch1,
        LogA_FREQ_Ch1,
        LogA_P_Act,
        LogA_PF,

        TriggerCounter = 0x2280,
        LogB_Feature_0_Ch1,
        MajorRevision = 0xC003,
        MinorRevision,
        SerialNumber_Upper,
        SerialNumber_Lower,
        ProductName_1 = 0xC00A,
        ProductCode_1 = 0xC01A,

        /// <summary>
        /// SoftwareReset to SwitchToOperationStop are 0xD000 to 0xD002; SetLogIndex is 0xD006.
        /// </summary>
        SoftwareReset = 0xD000,
        InitializeSettingValues,
        SwitchToOperationStop,
        LogStartStop = 0xD005,
        SetLogIndex,
        MaxMinClear = 0xD008
    }
}
