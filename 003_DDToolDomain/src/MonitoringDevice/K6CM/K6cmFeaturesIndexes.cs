/*
 * The indexes skip 3: EipCpuVer is 2 and RunTime is 4.
 */
namespace DDTool.Domain.MonitoringDevice.K6CM
{
    public enum K6cmFeaturesIndexes
    {
        MesCpuVer = 0,
        MainCpuVer = 1,
        EipCpuVer = 2,
        RunTime = 4,
        NumOfTriggers = 5
    }
}
