namespace DDTool.Domain.MonitoringDevice;

public interface IModbusRtuSlave
{
    /// <summary> Slave Address </summary> 
    QuantityParameter SlaveAddress { get; }
}
