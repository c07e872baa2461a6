using DDTool.Domain.Communication.K6PM;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// <para>センサごとのメインユニットステータスレスポンスと状態確認2レスポンスを保持する構造体</para>
    /// Sustruct that has mainunitstatus response and per-sensor status check 2 response.
    /// </summary>
    public class K6pmFeatureParameter
    {
        public string SensorID { get; set; }

        /// <summary>
        /// <para>メインユニットステータスレスポンス</para>
        /// Main unit status response.
        /// </summary>
        public SegmentTemp SegmentTemp { get; set; }

        /// <summary>
        /// <para>状態確認1レスポンス</para>
        /// Per-sensor status check1 response.
        /// </summary>
        public SensorCautionThreshold SensorCautionThreshold { get; set; }

        public K6pmFeatureParameter(string sensorID, SegmentTemp segmentTemp, SensorCautionThreshold sensorCautionThreshold)
        {
            SensorID = sensorID;
            this.SegmentTemp = segmentTemp;
            SensorCautionThreshold = sensorCautionThreshold;
        }
    }
}
