/*
 * Reads the device status word, a single register at address 0, and exposes chosen bits of it as
 * flags. Only the byte-array receive overload decodes, and sending returns null.
 */
using System;

namespace DDTool.Domain.Communication.K6PM
{
    public class DevStatus : ComDataBase
    {
        /// <summary>
        /// Bits 0x0400 to 0x1000 have no name. Values with those bits set still decode, but no
        /// member reports them.
        /// </summary>
        [Flags]
        public enum StatusBit
        {
            None = 0x0000,
            InternalError=0x0001, 
            SensorError = 0x0002,
            LifeCalculationError = 0x0004,
            OpeIntegrationSt = 0x0008,
            SensorRegMode = 0x0010, 
            SensorSearchMode = 0x0020,
            SensorFixMode = 0x0040,
            TempMeasureInterruption = 0x0080,
            OverallTempWarning = 0x0100,
            OverallTempCaution = 0x0200,
            TR1=0x2000,
            TR2 = 0x4000,
            TR3 = 0x8000
        }
        public const ushort OFFSET_ADR = 0;
        public const ushort WORD_NUM = 1;
        public StatusBit Status { get; set; }

        /// <summary>
        /// Each Is... property tests a single bit, so several can be true at the same time.
        /// </summary>
        public bool IsSensorRegMode 
        { 
            get
            {
                return (this.Status & StatusBit.SensorRegMode) == StatusBit.SensorRegMode;
            }
        }
        public bool IsTempMeasureInterruption
        {
            get
            {
                return (this.Status & StatusBit.TempMeasureInterruption) == StatusBit.TempMeasureInterruption;
            }
        }
        public bool IsOverallTempWarning
        {
            get
            {
                return (this.Status & StatusBit.OverallTempWarning) == StatusBit.OverallTempWarning;
            }
        }
        public bool IsOverallTempCaution
        {
            get
            {
                return (this.Status & StatusBit.OverallTempCaution) == StatusBit.OverallTempCaution;
            }
        }

        /// <summary>
        /// The type defaults to Monitor; the second constructor replaces it with the type it is
        /// given.
        /// </summary>
        public DevStatus(string dNo) : base(dNo, DevStatus.OFFSET_ADR, DevStatus.WORD_NUM)
        {
            this.Function = ModbusFunctionCodes.Read;
            this.Type = ComType.Monitor;
            this.Status = StatusBit.None;
        }
        public DevStatus(string dNo,ComType type) : this(dNo)
        {
            this.Type = type;
        }
        override public byte[] CnvObjectToSndData()
        {
            //Deviceステータスは受信専用
            return null;
        }
        /// <summary>
        /// Decodes the first two bytes as big-endian; for example, 0x01 0x10 gives 0x0110, which
        /// sets both OverallTempWarning and SensorRegMode. Null leaves Status unchanged.
        /// </summary>
        override public void CnvRcvDataToObject(byte[] data)
        {
            if (data != null)
            {
                this.Status = (StatusBit)base.byteToUInt16(data,0);
            }
        }
    }
}
