/*
 * Gives a device a settable DevIpAddress from the K6PM namespace.
 */
using DDTool.Domain.Communication.K6PM;

namespace DDTool.Domain.MonitoringDevice;

public interface IDeviceAddress
{
    public DevIpAddress DevIpAddress { get; set; }
}
