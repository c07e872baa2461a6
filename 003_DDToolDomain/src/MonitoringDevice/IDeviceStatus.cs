/*
 * Status objects expose one member, GetErrorText, which returns a string.
 */
namespace DDTool.Domain.MonitoringDevice;

public interface IDeviceStatus
{
    string GetErrorText();
}
