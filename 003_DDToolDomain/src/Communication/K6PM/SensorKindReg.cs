/*
 * Reads the device's sensor registration table, 31 words from 0xA005, and turns each word into a
 * registered flag, where nonzero means registered. The indexer answers by 1-based sensor number,
 * and SensorStatusList.SetSensorRegStatus copies this list onto its entries by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// 高圧装置 センサ登録状態
    /// </summary>
    public class SensorKindReg : ComDataBase
    {
        /// <summary>オフセットアドレス（先頭アドレス）</summary>
        public const UInt16 OFFSET_ADR = 0xa005;
        /// <summary>書込アドレス空間数</summary>
        public const UInt16 WORD_NUM = 31;

        public List<bool> RegStatusList { get; set; }

        public bool this[string sensorNo] {
            get {
                // Sensor 1 reads element 0; numbers past the received list return false, and so
                // does every number before the first reply fills the list.
                var iNo = int.Parse(sensorNo) - 1;
                if (iNo >= this.RegStatusList.Count)
                    return false;
                return this.RegStatusList[iNo];
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dNo"></param>
        public SensorKindReg(string dNo) : base(dNo, OFFSET_ADR, WORD_NUM)
        {
            this.Function = ModbusFunctionCodes.Read;
            this.Type = ComType.Monitor;
            this.RegStatusList = new List<bool>();
        }

        /// <summary>
        /// 送信したデータク変換
        /// </summary>
        /// <returns>送信するデータ</returns>
        public override byte[] CnvObjectToSndData()
        {
            // Read-only request, so no send payload is built.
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
                // Clearing first makes each reply replace the table, and the table's length
                // follows the reply, not WORD_NUM.
                this.RegStatusList.Clear();
                // Only whole words are read, so an odd trailing byte is ignored. Example: bytes
                // {0x00, 0x00, 0x00, 0x03} give {false, true}.
                for (int i = 0; i < data.Length / 2; i++)
                {
                    var st = this.byteToUInt16(data, i * 2);
                    if (st == (ushort)0)
                    {
                        this.RegStatusList.Add(false);
                    }
                    else
                    {
                        this.RegStatusList.Add(true);
                    }
                }
            }
        }

        public override void CnvRcvDataToObject(ushort[] data)
        {
            if (data != null)
            {
                this.RegStatusList.Clear();
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] == (ushort)0)
                    {
                        this.RegStatusList.Add(false);
                    }
                    else
                    {
                        this.RegStatusList.Add(true);
                    }
                }
            }
        }
    }
}
