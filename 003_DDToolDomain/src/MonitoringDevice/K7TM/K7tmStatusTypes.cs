/*
 * Status word addresses; Device and Log match the K7DD status addresses.
 */
namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public enum K7tmStatusTypes
    {
        Device = 0x0000,
        Monitoring = 0x101B,
        Measure = 0x101C,
        Alarm = 0x101D,
        Log = 0x0070
    }
}
