namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmCIFeaturesIndexes
    {
        /// <summary>Present Value of Current <summary>
        CI2_CurrentPV = 7,
        /// <summary>Minimum Value of Current<summary>
        CI2_CurrentMin = 8,
        /// <summary> Maximum Value of Current<summary>
        CI2_CurrentMax = 9,
        /// <summary>Present Value of Degradation Level 1<summary>
        CI2_DegLv1PV = 11,
        /// <summary>Minimum Value of Degradation Level 1<summary>
        CI2_DegLv1Min = 12,
        /// <summary>Maximum Value of Degradation Level 1<summary>
        CI2_DegLv1Max = 13,
        /// <summary>Present Value of Degradation Level 2<summary>
        CI2_DegLv2PV = 15,
        /// <summary>Minimum Value of Degradation Level 2<summary>
        CI2_DegLv2Min = 16,
        /// <summary>Maximum Value of Degradation Level 2<summary>
        CI2_DegLv2Max = 17,
    }
}
