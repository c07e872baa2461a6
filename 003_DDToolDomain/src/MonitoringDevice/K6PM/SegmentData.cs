namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// プレビューデータ有効桁処理
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class SegmentData
    {
        /// <summary>
        /// sensorNo
        /// </summary>
        public string SegmentID { get; set; }
    
        /// <summary>
        /// sensorNo 数値変換
        /// </summary>
        public int SegmentIDInt { get { return int.Parse(this.SegmentID); } }

        /// <summary>
        /// 現在値
        /// </summary>
        public short CurrentTemp { get; set; }

        /// <summary>
        /// 現在値表示値
        /// </summary>
        public string CurrentTempDispValue { get { return (this.CurrentTemp /10d).ToString("0.0"); } }

        /// <summary>
        /// 最大値
        /// </summary>
        public short MaxTemp { get; set; }
        
        /// <summary>
        /// 最大値表示値
        /// </summary>
        public string MaxTempDispValue { get { return (this.MaxTemp / 10d).ToString("0.0"); } }

        /// <summary>
        /// インスタンス生成
        /// </summary>
        /// <param name="segmentID">segmentID</param>
        /// <param name="currentTemp">現在値</param>
        /// <param name="maxTemp">最大値</param>
        public SegmentData(string segmentID, short currentTemp, short maxTemp)
        {
            SegmentID = segmentID;
            CurrentTemp = currentTemp;
            MaxTemp = maxTemp;
        }
    }
}
