/*
 * Status kinds whose numbers are the K7DD status register addresses, so they follow any change
 * made there.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum StatusTypes : int
    {
        Device = (int)K7ddVariableAddress.DeviceStatus,
        Measure = (int)K7ddVariableAddress.MeasureStatus,
        Monitoring = (int)K7ddVariableAddress.MonitoringStatus,
        Log = (int)K7ddVariableAddress.LogStatus
    }
}
