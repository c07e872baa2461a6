namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmVariableAddress
    {
        /// <summary> Mesurement CPU Version<summary>
        MesCpuVersion = 0x0000,
        /// <summary> Software Version (Patch only)<summary>
        SoftwareVersion = 0x0002,
        /// <summary>Current Failure - Warning<summary>
        CurrentFailureWarning = 0xA00B,
        /// <summary>Current Failure - Critical<summary>
        CurrentFailureCritical = 0xA00C,
        /// <summary>Degradation level 1 Failure - Warning<summary>
        DegradationLevel1FailureWarning = 0xA00D,
        /// <summary>Degradation level 1 Failure - Critical<summary>
        DegradationLevel1FailureCritical = 0xA00E,
        /// <summary>Degradation level 2 Failure - Warning<summary>
        DegradationLevel2FailureWarning = 0xA00F,
        /// <summary>Degradation level 2 Failure - Critical<summary>
        DegradationLevel2FailureCritical = 0xA010,
        /// <summary>Insulation resistance Failure - Warning<summary>
        InsulationResistanceFailureWarning = 0xA00B,
        /// <summary>Insulation resistance Failure - Critical<summary>
        InsulationResistanceFailureCritical = 0xA00C,
        /// <summary>Acceleration Failure - Warning<summary>
        AccelerationFailureWarning = 0xA00B,
        /// <summary>Acceleration Failure - Critical<summary>
        AccelerationAlarmCritical = 0xA00C,
        /// <summary>Velocity Failure - Warning<summary>
        VelocityFailureWarning = 0xA00D,
        /// <summary>Velocity Failure - Critical<summary>
        VelocityFailureCritical = 0xA00E,
        /// <summary>Motor temperature Failure - Warning<summary>
        MotorTemperatureFailureWarning = 0xA00F,
        /// <summary>Motor temperature Failure - Critical<summary>
        MotorTemperatureFailureCritical = 0xA010,
        /// <summary>Temperature gap Failure - Warning<summary>
        TemperatureGapFailureWarning = 0xA011,
        /// <summary>Temperature gap Failure - Critical<summary>
        TemperatureGapFailureCritical = 0xA012,
        /// <summary>InputRange<summary>
        InputRange = 0xA008,
        /// <summary>AlarmLatch<summary>
        AlarmLatch = 0xA005,
        /// <summary>AccelerationMotorTemperature<summary>
        OutputMethod = 0xA013,
        /// <summary>UseRunningTime<summary>
        UseRunningTime = 0xA006,
        /// <summary>表示データ種別(0-2)<summary>
        DisplayValueType = 0xA000,
        /// <summary>CircuitTopology<summary>
        CircuitTopologyRange = 0xA008,
        /// <summary>UseInverter<summary>
        UsingInverterRange = 0xA009,
        /// <summary>InverterSpecialMeasurement<summary>
        InverterSpecialMeasurementRange = 0xA00A,
        /// <summary>TemperatureUnit<summary>
        TemperatureUnit = 0xA008, 
        /// <summary>CircuitTopology<summary>
        CircuitTopology = 0xA008,
        /// <summary>トリガーモード<summary>
        TriggerMode = 0xA001,
        /// <summary>トリガーパラメータ－タイプ(0-2)<summary>
        TriggerType = 0xA002,
        /// <summary>トリガーレベル(×10 → KΩ)<summary>
        TriggerLevel = 0xA003,
        /// <summary>モニタリング時間（秒）<summary>
        MonitoringTime = 0xA004,
        /// <summary>Monitoring delay Time<summary>
        MonitoringDelayTime = 0xA014,
        /// <summary>T <summary>
        MovingAverageTimes = 0xA015,
        /// <summary>領域T <summary>
        DegradationLevel1MATs = 0xA016,
        /// <summary>領域T <summary>
        DegradationLevel2MATs = 0xA017,
        /// <summary>T <summary>
        MovingAverageTimesVBIS = 0xA007,
        /// <summary> Model<summary>
        ProductCode = 0xC002,
        /// <summary> major revision<summary>
        MajorRevision = 0xC003,
        /// <summary> minor revision<summary>
        MinorRevision = 0xC004,
        /// <summary>IPv4情報<summary>
        IpAddress = 0xC200,
        /// <summary>サブネットマスク値 <summary>
        SubnetMask = 0xC202,
        /// <summary>デフォルトゲートウェイ値<summary>
        DefaultGateway = 0xC204,
        /// <summary>Software Reset<summary>
        SoftwareReset = 0xD000,
        /// <summary> MAX/MIN データクリア<summary>
        ResetMinMax = 0xD001,
        /// <summary> 設定値を初期化する<summary>
        InitializeSettingValues = 0xD002,
        /// <summary> 監視中止に切換える<summary>
        SwitchToOperationStop = 0xD003,
        /// <summary>ログ開始<summary>
        LogStartStop = 0xD005,
        /// <summary>ログ Index指定<summary>
        SetLogIndex = 0xD006,
        /// <summary>Max/Min CLEAR<summary>
        MaxMinClear = 0xD008,
    }
}
