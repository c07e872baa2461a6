/*
 * Reads the device serial number from two registers at 0xC005 as a Sampling-type request.
 */
using System;

namespace DDTool.Domain.Communication.K6PM
{
    public class ProductData : ComDataBase
    {
        public const ushort OFFSET_ADR = 0xC005;
        public const ushort WORD_NUM = 2;

        public string SerialNo { get; set; }

        public ProductData(string dNo) : base(dNo, ProductData.OFFSET_ADR, ProductData.WORD_NUM)
        {
            this.Function = ModbusFunctionCodes.Read;
            this.Type = ComType.Sampling;
        }
        public override byte[] CnvObjectToSndData()
        {
            //受信専用なのでnull
            return null;
        }
        public override void CnvRcvDataToObject(byte[] data)
        {
            //自装置の都合上、型は４バイトとする
            if (data != null)
            {
                // Reverses the whole received array and reads a uint32, so the four big-endian
                // bytes 0x00 0x01 0x00 0x02 give "65538". Null keeps the old SerialNo.
                uint id = BitConverter.ToUInt32(reverse(data), 0);
                SerialNo = id.ToString();
            }
        }
    }
}
