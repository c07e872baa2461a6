/*
 * Register addresses in blocks for device settings, alarm and measurement settings, input
 * settings, logs, system information and commands. Many members are written as the previous member
 * plus one, so each block is a run of consecutive addresses.
 */
namespace  DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// RegistrationEvaluationCount is FeatureReferenceResistanceValue + 0x33, which is 0x1033, and
    /// MaxNumOfChannels through AlarmOutputLevel are 0x0100 to 0x0103.
    /// </summary>
    public enum K7tmVariableAddress
    {

        /******************** Device Status ********************/
        MaxNumOfChannels = 0x0100,
        UseRunningTime,
        AlarmPolarity,
        AlarmOutputLevel,

        BaudRate1 = 0x0118,
        /// <summary>
        /// Parity1 and SendWaitTime1 follow BaudRate1 as 0x0119 and 0x011A.
        /// </summary>
        Parity1 = BaudRate1 + 1,
        SendWaitTime1 = Parity1 + 1,
        /************ Monitoring Features ************/
        FeatureReferenceResistanceValue        = 0x1000,

        /************ Measurement Setting ************/
        RegistrationEvaluationCount = DDTool.Domain.MonitoringDevice.K7TM.K7tmVariableAddress.FeatureReferenceResistanceValue + 0x33,

        /************ Alarm Setting ************/
        HeaterDeteriorationAlarmValue_Warning        = 0x1117,
        /// <summary>
        /// The alarm chain runs from 0x1117 to TemperatureStabilizationRange at 0x1124; inserting a
        /// member shifts every later address in the chain.
        /// </summary>
        HeaterDeteriorationAlarmValue_Critical          = HeaterDeteriorationAlarmValue_Warning        + 1,
        LastResistanceValueChangeRateAlarmValue    = HeaterDeteriorationAlarmValue_Critical          + 1,
        HeaterBurnoutAlarmValue_Voltage            = LastResistanceValueChangeRateAlarmValue    + 1,
        HeaterBurnoutAlarmValue_Current            = HeaterBurnoutAlarmValue_Voltage            + 1,
        MeasurementVoltageLowerLimitValue          = HeaterBurnoutAlarmValue_Current            + 1,
        MeasurementCurrentLowerLimitValue          = MeasurementVoltageLowerLimitValue          + 1,
        ResistanceValueMovingAverageCount          = MeasurementCurrentLowerLimitValue          + 1,
        PowerMovingAverageCount                     = ResistanceValueMovingAverageCount          + 1,
        NormalFluctuationDeviation                  = PowerMovingAverageCount                   + 1,
        PowerStabilizationRange                     = NormalFluctuationDeviation                + 1,
        TemperatureDataWriteCycle                   = PowerStabilizationRange                   + 1,
        TemperatureSetPoint                         = TemperatureDataWriteCycle                 + 1,
        TemperatureStabilizationRange               = TemperatureSetPoint                       + 1,
        /// <summary>
        /// VoltageInput restarts at 0x1200, so CTInput is 0x1201 and
        /// StabilizationDiscriminationMethod 0x1203.
        /// </summary>
        VoltageInput                                = 0x1200,
        CTInput                                     = VoltageInput                               + 1,
        MeasurementValueCalculationCycle            = CTInput                                    + 1,
        StabilizationDiscriminationMethod           = MeasurementValueCalculationCycle           + 1,

        /************ Change Rate Log ************/
        LogOfReferenceResistanceValueChangeRates      = 0x1300,
        /// <summary>
        /// Each log block starts 0x32 after the previous one, so the voltage, current and
        /// record-time logs start at 0x1332, 0x1364 and 0x1396.
        /// </summary>
        LogOfVoltageValues                            = LogOfReferenceResistanceValueChangeRates + 0x32,
        LogOfCurrentValues                            = LogOfVoltageValues + 0x32,
        LogOfRecordTimes                              = LogOfCurrentValues + 0x32,

        /******************** System Info Setting ********************/
        MajorRevision = 0xC003,
        /// <summary>
        /// MinorRevision to SerialNumber_Lower follow MajorRevision as 0xC004 to 0xC006.
        /// </summary>
        MinorRevision,
        SerialNumber_Upper,
        SerialNumber_Lower,
        ProductModel_1 = 0xC00A,
        ProductCode_1 = 0xC01A,

        /******************** Command Execution Setting ********************/
        SoftwareReset = 0xD000,
        /// <summary>
        /// Commands count on from SoftwareReset, so ReferenceResistanceValueRegistration is 0xD004
        /// and LogStartStop 0xD005.
        /// </summary>
        InitializeSettingValues,
        SwitchToOperationStop,
        AlarmLatchCancelCommand,
        ReferenceResistanceValueRegistration,
        LogStartStop
    }
}
