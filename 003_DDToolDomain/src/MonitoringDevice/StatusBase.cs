/*
 * Unpacks a 16-bit status word into a BitArray for subclasses to read. The bytes are reversed on
 * little-endian hosts before the array is built, and BitArray numbers bits from the low bit of its
 * first byte, so bit indexes depend on this order.
 */
using System.Collections;
using System.Runtime.Serialization;
using DDTool.Domain.Common.ExtensionMethod;

namespace DDTool.Domain.MonitoringDevice;

[DataContract(Namespace = "")]
public class StatusBase
{
    protected BitArray StatusBits { get; }

    /// <summary>
    /// The cast to ushort keeps the same bit pattern, so negative values unpack like their unsigned
    /// form.
    /// </summary>
    internal StatusBase(short status)
    {
        byte[] bytes = IntegerHelper.ToBytes((ushort)status);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }

        this.StatusBits = new BitArray(bytes);
    }

    internal StatusBase(ushort status)
    {
        byte[] bytes = IntegerHelper.ToBytes(status);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }

        this.StatusBits = new BitArray(bytes);
    }
}
