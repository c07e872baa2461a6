/*
 * Extends the per-sensor status read so that one request also returns the internal
 * protection-approach temperature and the 16 current and 16 maximum segment temperatures. Each
 * receive first lets SensorStatus decode the leading four words, then continues at word 4. The
 * list class builds one such request per configured sensor and exposes their validity by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// 高圧装置 区温度付きセンサ情報
    /// </summary>
    public class SensorSegmentData : SensorStatus
    {
        /// <summary>情報数（センサ状態＋内部保護接近温度＋区温度現値・最大値）</summary>
        public const UInt16 WORD_NUM_EX = 37;


        /// <summary> 内部保護接近温度（規格値） </summary>
        public Int16 InternalArrivalPreTemp { get; set; }

        /// <summary> 区温度（現値） </summary>
        public Int16[] SegCurTemp { get; set; }

        /// <summary> 区温度（最大値） </summary>
        public Int16[] SegMaxTemp { get; set; }

        /// <summary> 区温度（最大値）表示用区温度最大値 </summary>
        public Int16 SegMaxTempMax => this.SegMaxTemp?.Max() ?? 0;
        /// <summary>
        /// Values are divided by 10 for display: a largest maximum of 253 shows as "25.3" and 0
        /// shows as empty text. The string uses the current culture's decimal separator.
        /// </summary>
        public string SegMaxTempMaxStr => (this.SegMaxTempMax != 0) ? (this.SegMaxTempMax / 10.0).ToString("0.0") : string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo">デバイスNo</param>
        /// <param name="sNo">センサNo</param>
        public SensorSegmentData(string dNo, string sNo) : base(dNo, sNo)
        {
            // Replaces the base's 4-word length after the base constructor has set the same start
            // address, so the request reads 37 words: 4 status + 1 internal + 16 + 16.
            this.WordNum = WORD_NUM_EX;
            this.SegCurTemp = new Int16[16];
            this.SegMaxTemp = new Int16[16];
        }


        /// <summary>
        /// 送信したデータク変換
        /// </summary>
        /// <returns>送信するデータ</returns>
        public override byte[] CnvObjectToSndData()
        {
            return null;
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(byte[] data)
        {
            // 含む親クラスの処理を実施
            base.CnvRcvDataToObject(data);

            // 内部拡張分を変換
            if (data != null)
            {
                // Byte offset 8 is word 4, the first word after the four the base has already
                // decoded; the byte reply needs 74 bytes for all fields.
                int idx = 8;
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
            }
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(ushort[] data)
        {
            base.CnvRcvDataToObject(data);


            // 内部拡張分を変換
            if (data != null)
            {
                // Word index 4 follows the base's four status words; data needs 37 elements or
                // indexing throws.
                int idx = 4;
                this.InternalArrivalPreTemp = (Int16)data[idx];
                idx++;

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
            }
        }
    }

    /// <summary>
    /// 高圧装置 区温度付き装置情報リスト
    /// </summary>
    public class SensorSegmentDataList : ComDataBase
    {
        public List<SensorSegmentData> DataList { get; set; }

        public bool this[string sensorNo]
        {
            get
            {
                // Looks up by position in DataList, which follows the order of lstSensorInfo, so
                // sensor number n maps to the n-th configured sensor and not to a matching
                // SensorNo.
                var iNo = int.Parse(sensorNo) - 1;
                if (iNo >= this.DataList.Count)
                    return false;
                return this.DataList[iNo].IsValid;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo"></param>
        public SensorSegmentDataList(string dNo, List<MonitoringDevice.K6PM.SensorInfo> lstSensorInfo) : base(dNo)
        {
            this.DataList = new List<SensorSegmentData>();

            foreach (var sensorInfo in lstSensorInfo)
            {
                this.DataList.Add(new SensorSegmentData(dNo, sensorInfo.No));
            }
        }

        /// <summary>
        /// Every request is returned, valid or not; filtering by validity is left to the caller.
        /// </summary>
        public override IEnumerable<ComDataBase> GetComDataList(object? param = null)
        {
            return DataList;
        }
    }
}
