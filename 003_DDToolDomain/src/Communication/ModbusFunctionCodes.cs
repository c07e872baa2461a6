/*
 * Standard Modbus codes: read holding registers, write multiple registers, write single register.
 */
namespace DDTool.Domain.Communication;

public enum ModbusFunctionCodes
{
    Read = 0x03,
    Write = 0x10,
    Order = 0x06

}
