namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmVBFeaturesIndexes
    {
        /// <summary>Present Value of Acceleration<summary>
        VB_AccPV = 7,
        /// <summary>Minimum Value of Acceleration<summary>
        VB_AccMin = 8,
        /// <summary>Maximum Value of Acceleration<summary>
        VB_AccMax = 9,
        /// <summary>Present Value of Velocity<summary>
        VB_VelPV = 11,
        /// <summary>Minimum Value of Velocity<summary>
        VB_VelMin = 12,
        /// <summary>Maximum Value of Velocity<summary>
        VB_VelMax = 13,
        /// <summary>Present Value of MotTemp<summary>
        VB_MotTempPV = 15,
        /// <summary>Minimum Value of MotTemp<summary>
        VB_MotTempMin = 16,
        /// <summary>Maximum Value of MotTemp<summary>
        VB_MotTempMax = 17,
        /// <summary>Present Value of TempGap<summary>
        VB_TempGapPV = 19,
        /// <summary>Minimum Value of TempGap<summary>
        VB_TempGapMin = 20,
        /// <summary>Maximum Value of TempGap<summary>
        VB_TempGapMax = 21,
    }
}
