/*
 * Holds the segment-temperature requests for several sensors and hands out only those whose
 * sensors are currently valid. The filter comes from a SensorStatusList passed as the optional
 * parameter; with any other argument the full list is returned.
 */
using System.Collections.Generic;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// 高圧模擬装置 区温度リスト
    /// </summary>
    public class SegmentTempList : ComDataBase
    {
        /// <summary>区温度</summary>
        public List<SegmentTemp> SegTempList { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo">デバイスNo</param>
        public SegmentTempList(string dNo) : base(dNo)
        {
            this.SegTempList = new List<SegmentTemp>();
        }

        /// <summary>
        /// デバイスに対しての情報
        /// </summary>
        /// <param name="param">パラメーター</param>
        /// <returns></returns>
        public override IEnumerable<ComDataBase> GetComDataList(object? param = null)
        {
            SensorStatusList? statusList = param as SensorStatusList;
            if(statusList == null)
            {
                return this.SegTempList;
            }

            List<SegmentTemp> list = new List<SegmentTemp>();
            foreach (var temp in SegTempList)
            {
                // The status list is indexed by the sensor's 1-based number. A sensor it reports
                // as invalid is dropped and its request is flagged IsValid = false, while kept
                // entries are returned without their flag being touched.
                if (statusList[temp.SensorNo])
                {
                    list.Add(temp);
                }
                else
                {
                    temp.IsValid = false;
                }
            }
            return list;
        }
    }
}
