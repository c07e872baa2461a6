/*
 * Describes one sensor's temperature block as a read-only monitoring request and decodes the reply
 * into internal and per-segment temperatures. The constructor derives the register start and
 * length from the 1-based sensor number. Either CnvRcvDataToObject overload then fills three
 * internal values, followed by three 16-entry segment arrays in a fixed order, from bytes or from
 * words.
 */
using System;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// 高压系統 区温度
    /// </summary>
    public class SegmentTemp : ComDataBase
    {
        /// <summary>オフセットアドレス（先頭アドレス）</summary>
        public const UInt16 OFFSET_ADR_BASE = 3;

        /// <summary>区温度情報</summary>
        public const UInt16 WORD_NUM = 51;

        /// <summary>センサNo</summary>
        public string SensorNo { get; set; }

        /// <summary> 内部温度（現値）</summary>
        public Int16 InternalCurTemp { get; set; }

        /// <summary> 内部温度（最大値）</summary>
        public Int16 InternalMaxTemp { get; set; }

        /// <summary> 内部保護接近温度（規格値） </summary>
        public Int16 InternalArrivalPreTemp { get; set; }

        /// <summary> 区温度（現値） </summary>
        public Int16[] SegCurTemp { get; set; }

        /// <summary> 区温度（最大値） </summary>
        public Int16[] SegMaxTemp { get; set; }

        /// <summary> 保護接近温度（規格値） </summary>
        public Int16[] SegArrivalPreTemp { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo">デバイスNo</param>
        public SegmentTemp(string dNo, string sNo) : base(dNo)
        {
            this.SensorNo = sNo;

            // Sensor numbers are 1-based and each sensor's registers lie 1280 words apart: sensor
            // 1 starts at 3 + 16 = 19, sensor 2 at 3 + 1280 = 1283, sensor 3 at 2563.
            var iSNo = ushort.Parse(sNo) - 1;
            this.OffsetAddress = (ushort)(OFFSET_ADR_BASE + (1280 * iSNo));
            if (iSNo == 0)
            {
                // 1番目はCAN通信エラー/設定モード/センサ機種情報分足りないアドレスがある
                this.OffsetAddress += 16;
            }

            // 51 words cover the layout decoded below: 3 internal values plus 16 current, 16
            // maximum and 16 protection-approach segment values.
            this.WordNum = WORD_NUM;
            this.Function = ModbusFunctionCodes.Read;
            this.Type = ComType.Monitor;

            // The arrays start as 16 zeros so readers see full-length arrays before the first
            // reply; each receive replaces them with new arrays instead of overwriting them.
            this.SegCurTemp = new Int16[16];
            this.SegMaxTemp = new Int16[16];
            this.SegArrivalPreTemp = new Int16[16];
        }

        /// <summary>
        /// 送信したデータク変換
        /// </summary>
        /// <returns>送信するデータ</returns>
        public override byte[] CnvObjectToSndData()
        {
            // Nothing is written for this read-only request, so no send payload is built.
            return null;
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(byte[] data)
        {
            if (data != null)
            {
                // The byte reply must hold 102 bytes (51 words) for every field to be read. Each
                // word is read unsigned and cast to Int16, so a raw 0xFFFF becomes -1.
                int idx = 0;
                this.InternalCurTemp = (Int16)byteToUInt16(data, idx);
                idx += 2;
                this.InternalMaxTemp = (Int16)byteToUInt16(data, idx);
                idx += 2;
                this.InternalArrivalPreTemp = (Int16)byteToUInt16(data, idx);
                idx += 2;

                int num = 16;
                this.SegCurTemp = new Int16[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegCurTemp[i] = (Int16)byteToUInt16(data, idx);
                    idx += 2;
                }
                this.SegMaxTemp = new Int16[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegMaxTemp[i] = (Int16)byteToUInt16(data, idx);
                    idx += 2;
                }
                this.SegArrivalPreTemp = new Int16[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegArrivalPreTemp[i] = (Int16)byteToUInt16(data, idx);
                    idx += 2;
                }
            }
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(ushort[] data)
        {
            if (data != null)
            {
                // Same layout as the byte overload with one array element per word; data needs at
                // least 51 elements or indexing throws.
                int idx = 0;
                this.InternalCurTemp = (Int16)data[idx];
                idx ++;
                this.InternalMaxTemp = (Int16)data[idx];
                idx ++;
                this.InternalArrivalPreTemp = (Int16)data[idx];
                idx ++;

                int num = 16;
                this.SegCurTemp = new Int16[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegCurTemp[i] = (Int16)data[idx];
                    idx++;
                }
                this.SegMaxTemp = new Int16[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegMaxTemp[i] = (Int16)data[idx];
                    idx++;
                }
                this.SegArrivalPreTemp = new Int16[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegArrivalPreTemp[i] = (Int16)data[idx];
                    idx++;
                }
            }
        }
    }
}
