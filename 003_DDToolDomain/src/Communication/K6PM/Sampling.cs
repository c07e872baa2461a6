/*
 * Groups the blocks read in one sampling pass: product data, device status, sensor kind register
 * and segment temperature list, each set to type Sampling. Callers fetch a single block by its
 * runtime type.
 */
using System;
using System.Collections.Generic;

namespace DDTool.Domain.Communication.K6PM
{
    public class Sampling : ComDataBase
    {
        public DateTime LogDateTime { get; set; }
        public List<ComDataBase> DataList { get; set; }

        public Sampling(string dNo) : base(dNo)
        {
            this.DataList = new List<ComDataBase>();
            this.DataList.Add(new ProductData(dNo));
            this.DataList.Add(new DevStatus(dNo));
            this.DataList.Add(new SensorKindReg(dNo));
            this.DataList.Add(new SegmentTempList(dNo));
            // This replaces the Monitor type that DevStatus sets in its own constructor.
            foreach(var data in this.DataList)
            {
                data.Type = ComType.Sampling;
            }
        }
        //ComDataBaseを継承した型を指定して通信用データを取得
        public ComDataBase GetComData(Type type)
        {
            // Matches the exact runtime type, so a subclass of the requested type is not found.
            // Returns the first match, or null if none matches.
            ComDataBase result = null;
            foreach(var data in this.DataList)
            {
                if (data.GetType() == type)
                {
                    result = data;
                    break;
                }
            }
            return result;
        }
    }
}
