namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    public enum IpSettingMethod
    {
        STATIC_IP = 0, // Fixed value
        BOOTP = 1, // Automatic for every activation
        BOOTP_ONE_SHOT = 2,

    }
}
