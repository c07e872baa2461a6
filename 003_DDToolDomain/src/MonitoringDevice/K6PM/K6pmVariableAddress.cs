/*
 * Register addresses; members without a value take the previous one plus one, so MajorRevision is
 * 0xC003 and InitializeSettingValues, following DefaultGateway, is 0xC205.
 */
namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public enum K6pmVariableAddress
    {
        SoftwareVersion = 0x0002,
        AlarmLatch = 0xA000,
        Tr3OutputMode = 0xA024,
        ProductCode = 0xC002,
        MajorRevision,
        MinorRevision,
        IpAddress = 0xC200,
        SubnetMask = 0xC202,
        DefaultGateway = 0xC204,
        InitializeSettingValues,
        SwitchToOperationStop,
        LogStartStop = 0xD005,
        SetLogIndex,
        MaxMinClear = 0xD008
    }
}
