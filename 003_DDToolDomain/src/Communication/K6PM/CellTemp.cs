/*
 * Models the temperature block of one segment of one sensor as a Modbus read of 64 words, and
 * groups the 16 segments of a sensor in CellTempList. Each CellTemp works out its own register
 * offset from its sensor and segment numbers. CellTempList hands the segments out through
 * GetComDataList so they can be polled one by one. It then joins their decoded values into one
 * array in segment order.
 */
using System.Collections.Generic;
using System.Threading;

namespace DDTool.Domain.Communication.K6PM
{
    public class CellTemp : ComDataBase
    {
        public const ushort OFFSET_ADR_BASE = 64;
        public const ushort WORD_NUM = 64; //区画ごとの通信点数
        public const ushort OFFSET_ADR_DIV = 64; //区画ごとのアドレスのオフセット値
        public string SensorNo { get; set; }
        public string DivNo { get; set; }
        public short[] TempValues { get; set; }

        /// <summary>
        /// The offset is 64 + 1280 × (sensor − 1) + 64 × segment, plus 16 more words for the first
        /// sensor. For example, sNo "02" and divNo "03" give 64 + 1280 + 192 = 1536, and sNo "01"
        /// with divNo "00" gives 64 + 16 = 80. Both strings go through ushort.Parse, so text that
        /// is not a number throws here.
        /// </summary>
        public CellTemp(string dNo, string sNo, string divNo) : base(dNo)
        {
            this.SensorNo = sNo;
            this.DivNo = divNo;
            int s = ushort.Parse(sNo) - 1;
            ushort d = ushort.Parse(divNo);
            this.OffsetAddress = (ushort)( CellTemp.OFFSET_ADR_BASE + ComDataBase.OFFSET_ADR_SENSOR_TEMP * s  + CellTemp.OFFSET_ADR_DIV * d);          
            if (s == 0)
            {
                //最初のセンサの先頭に１６点分を足しています。
                this.OffsetAddress += 16;
            }
            this.WordNum = CellTemp.WORD_NUM;
            this.Function = ModbusFunctionCodes.Read;
            this.Type = ComType.Monitor;
            // The array is sized in advance, so GetCellTempValues sees 64 zeros for a segment that
            // has not been read yet.
            this.TempValues = new short[CellTemp.WORD_NUM];
        }

        public override byte[] CnvObjectToSndData()
        {
            return null; //ReadOnlyなので、一応nullを返しています。
        }

        /// <summary>
        /// Each big-endian byte pair becomes one signed value; for example, 0x01 0x2C gives 300,
        /// which CnvTempToDispValue shows as "30.0". An odd trailing byte is dropped, and null
        /// keeps the previous values.
        /// </summary>
        public override void CnvRcvDataToObject(byte[] data)
        {
            if (data != null)
            {
                var num = data.Length / 2;
                this.TempValues = new short[num];
                for(int i=0; i< num; i++)
                {
                    this.TempValues[i] = (short)byteToUInt16(data, i * 2);
                }
            }
        }

        /// <summary>
        /// Each word is reinterpreted as signed, so 0xFFF6 becomes -10. Null keeps the previous
        /// values.
        /// </summary>
        public override void CnvRcvDataToObject(ushort[] data)
        {
            if (data != null)
            {
                var num = data.Length;
                this.TempValues = new short[num];
                for (int i = 0; i < num; i++)
                {
                    this.TempValues[i] = (short)data[i];
                }
            }
        }

    }

    public class CellTempList : ComDataBase
    {
        public List<CellTemp> CellList { get; set; }

        /// <summary>
        /// Segments are numbered "00" to "15" (SEGMENT_NUM). Because the offsets step by 64, one
        /// sensor covers 16 consecutive 64-word blocks.
        /// </summary>
        public CellTempList(string dNo, string sNo) : base(dNo) 
        {
            this.CellList = new List<CellTemp>();
            for (int d = 0;d<K6pmConstants.SEGMENT_NUM; d++)
            {
                var divNo = d.ToString("D2");
                this.CellList.Add(new CellTemp(dNo, sNo, divNo));
            }
        }
        override public IEnumerable<ComDataBase> GetComDataList(object param = null)
        {
            return this.CellList;
        }

        /// <summary>
        /// Copies each segment's values, in list order, into one array sized Count × 64, which is
        /// 16 × 64 = 1024 entries, the same as CELL_NUM.
        /// </summary>
        public short[] GetCellTempValues( )
        {
            short[] values = new short[this.CellList.Count * CellTemp.WORD_NUM];
            int cnt = 0;
            foreach(var z in this.CellList)
            {
                foreach (var t in z.TempValues)
                {
                    values[cnt++] = t;
                }
            }
            return values;
        }
    }
}
