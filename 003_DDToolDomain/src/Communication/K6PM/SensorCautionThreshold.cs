/*
 * Holds per-sensor alarm thresholds as a synchronized read/write block: one sensor-level
 * Warning/Caution pair followed by 32 segment pairs. CnvObjectToSndData writes them word by word
 * in that order and both CnvRcvDataToObject overloads read the same order back, so the three must
 * stay aligned. GetSegThreshold and SetSegThreshold treat the segment pairs as two entries per
 * segment number.
 */
using System;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// 閾値
    /// </summary>
    public class Threshold
    {
        /// <summary>異常閾値（規格値）</summary>
        public Int16 Warning { get; set; }

        /// <summary>
        /// Display text for the raw Warning value, produced by K6pmConstants.CnvTempToDispValue and
        /// computed again on each read.
        /// </summary>
        public string WarningDispValue => K6pmConstants.CnvTempToDispValue(this.Warning);

        /// <summary> 注意閾値（規格値） </summary>
        public Int16 Caution { get; set; }

        public string CautionDispValue => K6pmConstants.CnvTempToDispValue(this.Caution);

        public Threshold()
        {
        }
    }

    /// <summary>
    /// センサ別しきい値
    /// </summary>
    public class SensorCautionThreshold : ComDataBase
    {
        /// <summary>オフセットアドレス（先頭アドレス）</summary>
        public const UInt16 OFFSET_ADR_BASE = 0xa100;
        /// <summary>書込アドレス空間数</summary>
        public const UInt16 WORD_NUM = 0x42;
        /// <summary>
        /// Register distance between the threshold blocks of consecutive sensors.
        /// </summary>
        public const UInt16 OFFSET_ADR_SENSOR = 0x100;

        /// <summary>センサNo</summary>
        public string SensorNo { get; set; }

        /// <summary>アラーム閾値</summary>
        public Threshold SensorThreshold { get; set; }
        /// <summary>アラーム閾値</summary>
        public Threshold[] SegThresholds { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo">デバイスNo</param>
        public SensorCautionThreshold(string dNo, string sNo) : base(dNo)
        {
            this.SensorNo = sNo;
            var iSNo = ushort.Parse(sNo) - 1;
            // Sensor 1 starts at 0xA100, sensor 2 at 0xA200, sensor 3 at 0xA300; unlike the status
            // blocks, the first sensor gets no extra offset.
            this.OffsetAddress = (ushort)(OFFSET_ADR_BASE + (OFFSET_ADR_SENSOR * iSNo));
            this.WordNum = WORD_NUM;
            this.Type = ComType.Sync;

            SensorThreshold = new Threshold();
            // 32 entries = 16 segments × 2 thresholds each, matching (WORD_NUM - 2) / 2 = (66 - 2)
            // / 2 in the receive code.
            SegThresholds = new Threshold[16 * 2];
            for (int i = 0; i < SegThresholds.Length; i++)
            {
                SegThresholds[i] = new Threshold();
            }
        }

        /// <summary>
        /// 送信したデータク変換
        /// </summary>
        /// <returns>送信するデータ</returns>
        public override byte[] CnvObjectToSndData()
        {

            // The buffer size comes from WordNum: 66 words = 132 bytes, which is 4 bytes for the
            // sensor pair plus 4 bytes for each of the 32 segment entries. Negative thresholds
            // keep their bit pattern through the ushort cast, so -10 is sent as 0xFFF6.
            byte[] snd = new byte[this.WordNum * 2];
            int idx = 0;
            uInt16ToByte((ushort)SensorThreshold.Warning, ref snd, idx);
            idx += 2;
            uInt16ToByte((ushort)SensorThreshold.Caution, ref snd, idx);
            idx += 2;

            foreach (var t in SegThresholds)
            {
                uInt16ToByte((ushort)t.Warning, ref snd, idx);
                idx += 2;
                uInt16ToByte((ushort)t.Caution, ref snd, idx);
                idx += 2;
            }

            return snd;
        }

        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データク変換</param>
        public override void CnvRcvDataToObject(byte[] data)
        {
            if (data != null)
            {
                int idx = 0;

                this.SensorThreshold = new Threshold();
                this.SensorThreshold.Warning = (short)byteToUInt16(data, idx);
                idx += 2;
                this.SensorThreshold.Caution = (short)byteToUInt16(data, idx);
                idx += 2;

                // The entry count comes from WordNum, not from data.Length, so the reply must be
                // at least WordNum words long. Each parse rebuilds every Threshold, so references
                // obtained earlier from GetSegThreshold no longer belong to this object.
                var num = (WordNum - 2) / 2;
                this.SegThresholds = new Threshold[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegThresholds[i] = new Threshold();
                    this.SegThresholds[i].Warning = (short)byteToUInt16(data, idx);
                    idx += 2;
                    this.SegThresholds[i].Caution = (short)byteToUInt16(data, idx);
                    idx += 2;
                }
            }
        }
        /// <summary>
        /// 受信したデータク変換
        /// </summary>
        /// <param name="data">受信データ</param>
        public override void CnvRcvDataToObject(ushort[] data)
        {
            if (data != null)
            {
                int idx = 0;

                this.SensorThreshold = new Threshold();
                this.SensorThreshold.Warning = (short)data[idx];
                idx ++;
                this.SensorThreshold.Caution = (short)data[idx];
                idx ++;

                var num = (WordNum - 2) / 2;
                this.SegThresholds = new Threshold[num];
                for (int i = 0; i < num; i++)
                {
                    this.SegThresholds[i] = new Threshold();
                    this.SegThresholds[i].Warning = (short)data[idx];
                    idx++;
                    this.SegThresholds[i].Caution = (short)data[idx];
                    idx++;
                }
            }
        }

        public void GetSegThreshold(string segNo, out Threshold tempThreshold, out Threshold difThreshold)
        {
            // segNo is 0-based: segment 0 uses entries 0 and 1 and segment 15 uses 30 and 31. The
            // even entry is returned as the temperature threshold and the odd one as the
            // difference threshold.
            int idx = int.Parse(segNo) * 2;
            tempThreshold = this.SegThresholds[idx];
            difThreshold = this.SegThresholds[idx + 1];
        }

        public void SetSegThreshold(string segNo, Threshold tempThreshold, Threshold difThreshold)
        {
            int idx = int.Parse(segNo) * 2;
            // The Threshold objects passed in are stored by reference, so later changes to them
            // also change what CnvObjectToSndData sends.
            this.SegThresholds[idx] = tempThreshold;
            this.SegThresholds[idx + 1] = difThreshold;
        }
    }
}
