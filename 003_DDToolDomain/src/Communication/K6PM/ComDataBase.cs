/*
 * Base class for one Modbus data block. It carries the target device number, register offset, word
 * count, function code and communication type. Subclasses override the conversion methods to
 * encode data to send or to decode a reply. The protected helpers convert between 16-bit values
 * and big-endian byte pairs whatever the machine's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;

namespace DDTool.Domain.Communication.K6PM
{
    [DataContract]
    [KnownType(typeof(ComDataBase))]
    [KnownType(typeof(DevIpAddress))]
    public class ComDataBase
    {
        public const ushort WORD_NUM_MAX = 125;
        public const ushort START_ADR_SENSOR_TEMP = 16;
        public const ushort OFFSET_ADR_SENSOR_TEMP = 1280;

        public string DevNo { get; set; }
        public ComType Type { get; set; }
        public bool Result { get; set; }
        public ModbusFunctionCodes Function { get; set; }
        public ushort OffsetAddress { get; set; }
        public ushort WordNum { get; set; }
        public ManualResetEvent ComWaitEvent { get; set; }
        public bool IsValid { get; set; }
        public bool IsInternalTimeout { get; set; }

        /// <summary>
        /// Result starts as true and IsValid as false, and the wait event is created unsignaled.
        /// </summary>
        public ComDataBase(string dNo)
        {
            this.DevNo = dNo;
            this.Result = true;
            this.ComWaitEvent = new ManualResetEvent(false);
            this.IsValid = false;
        }
      
        public ComDataBase(string dNo, ushort offsetAddress, ushort wordNum) : this(dNo)
        {
            this.OffsetAddress = offsetAddress;
            this.WordNum = wordNum;
        }

        /// <summary>
        /// The defaults mean "nothing to send", "ignore received data" and "no child blocks".
        /// Read-only blocks keep the send default.
        /// </summary>
        virtual public byte[] CnvObjectToSndData()
        {
            return null;
        }

        virtual public void CnvRcvDataToObject(byte[] data)
        {

        }

        virtual public void CnvRcvDataToObject(ushort[] data)
        {

        }

        virtual public IEnumerable<ComDataBase> GetComDataList(object param = null)
        {
            return null;
        }

        /// <summary>
        /// BitConverter follows the machine's byte order, so on little-endian hosts the bytes are
        /// reversed to match the big-endian order used on the wire.
        /// </summary>
        protected byte[] reverse(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                return bytes.Reverse().ToArray();
            }
            else
            {
                return bytes;
            }
        }

        protected byte[] getSubArray(byte[] src, int startIndex, int count)
        {
            var bytes = new byte[count];
            Array.Copy(src, startIndex, bytes, 0, count);
            return bytes;
        }

        /// <summary>
        /// Reads the two bytes at startIndex as big-endian; for example, 0x12 0x34 gives 0x1234.
        /// Throws if fewer than two bytes remain there.
        /// </summary>
        protected ushort byteToUInt16(byte[] bytes, int startIndex)
        {
            var sub = getSubArray(bytes, startIndex, 2);
            return BitConverter.ToUInt16(reverse(sub), 0);
        }

        /// <summary>
        /// Writes value big-endian into bytes at startIndex; for example, 0x1234 becomes 0x12 0x34.
        /// The array must have two bytes free at that position.
        /// </summary>
        protected void uInt16ToByte(ushort value, ref byte[] bytes, int startIndex)
        {
            var ba = BitConverter.GetBytes(value);
            ba = reverse(ba);
            Array.Copy(ba, 0, bytes, startIndex, ba.Length);
        }
    }
}
