namespace DDTool.Domain.MonitoringDevice.K7GE 
{
    public enum K7geVariableAddress
    {
        NormalCommand = 0x0000,
        SoftwareReset = 0x0600,
        InitializeSettingValues = 0x0B00,
        AutomaticMeasurementStart = 0x0100,
        ReservedForTheSystem = 0x0000,
        RunningTimeValue = 0x0001,
        ElapsedTime = 0x0002,
        K7GEMGStatus = 0x0003,
        CH1MeasurementValue = 0x0004,               // CH1 Measurement Value
        CH1Status = 0x0005,                         // CH1 Status
        CH2MeasurementValue = 0x0006,               // CH2 Measurement Value
        CH2Status = 0x0007,                         // CH2 Status
        CH3MeasurementValue = 0x0008,               // CH3 Measurement Value
        CH3Status = 0x0009,                         // CH3 Status
        CH4MeasurementValue = 0x000A,               // CH4 Measurement Value
        CH4Status = 0x000B,                         // CH4 Status
        CH5MeasurementValue = 0x000C,               // CH5 Measurement Value
        CH5Status = 0x000D,                         // CH5 Status
        CH6MeasurementValue = 0x000E,               // CH6 Measurement Value
        CH6Status = 0x000F,                         // CH6 Status
        CH7MeasurementValue = 0x0010,               // CH7 Measurement Value
        CH7Status = 0x0011,                         // CH7 Status
        CH8MeasurementValue = 0x0012,               // CH8 Measurement Value
        CH8Status = 0x0013,                         // CH8 Status
        Protocol = 0x0020,
        BaudRate = 0x0021,
        DataLength = 0x0022,
        StopBits = 0x0023,
        Parity = 0x0024,
        SendWaitTime = 0x0025,
        SettingChangeProtection = 0x0026,
        MaximumCH = 0x0027,
        AlarmValue1 = 0x0028,
        AlarmValue2 = 0x0029,
        AlarmPolarity = 0x002A,
        TriggerSignalReverse = 0x002B,
        MotorStopWaitingTime = 0x002C,
        TimetoWaittoStabilize = 0x002D,
        AverageProcessing = 0x002E,
        UseRunningTime = 0x002F,
        ProductCode_1 = 0xC01A,
        MajorRevision = 0xC003,
        MaxMinClear = 0xD008,
        AllChannelExecute = 0x00FF
    }
}
