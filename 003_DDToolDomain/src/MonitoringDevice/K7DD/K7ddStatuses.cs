/*
 * Holds time series of K7DD statuses in five lists: device, measurement, and monitoring for each
 * of channels 1 to 3. GetValues maps a status name to a sequence of 0 and 1 values for charting.
 * It compares the name with resource strings, and for channel alarms with names built by
 * GetChannelExpression, so names shown to users must be built the same way to match. Each result
 * is a deferred Select over the list held at call time, so items added before enumeration are
 * included, but a list assigned afterwards is not seen. A null or unknown name yields an empty
 * list.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// K7DDのステータス情報を保持する
    /// </summary>
    public class K7ddStatuses
    {
        /// <summary>
        /// ステータスリストをプロパティに保持する
        /// ChartTitle、PointLabel のプロパティのエラーで DeviceStatusList 等を直接アクセスできないため、プロパティでアクセス可能にした
        /// </summary>
        public List<DeviceStatus> DeviceStatuses { get; set; } = new List<DeviceStatus>();
        /// <summary>
        /// Every list starts empty, so GetValues returns empty sequences before any data is added.
        /// </summary>
        public List<MeasureStatus> MeasureStatuses { get; set; } = new List<MeasureStatus>();
        public List<MonitoringStatus> Ch1MonitoringStatuses { get; set; } = new List<MonitoringStatus>();
        public List<MonitoringStatus> Ch2MonitoringStatuses { get; set; } = new List<MonitoringStatus>();
        public List<MonitoringStatus> Ch3MonitoringStatuses { get; set; } = new List<MonitoringStatus>();

        /// <summary>
        /// 各種チャンネルの名前
        /// </summary>
        private static readonly string channel1Text = "CH1";
        /// <summary>
        /// GetChannelExpression appends these labels in parentheses to a status name.
        /// </summary>
        private static readonly string channel2Text = "CH2";
        private static readonly string channel3Text = "CH3";

        /// <summary>
        /// ステータス名に対する LINQ表現を返す
        /// </summary>
        /// <remarks>
        /// ChartTitle、PointLabel のプロパティのエラーで DeviceStatusList 等を直接アクセスできないため、
        /// 保持状態に応じた式を返すように変更した。
        /// </remarks>
        /// <param name="statusDetailName">ステータス名</param>
        /// <returns>ステータスの値を取得するLINQ式</returns>
        public IEnumerable<int> GetValues(string statusDetailName)
        {
            // The null check comes before any comparison, and the result matches an unknown name:
            // an empty list.
            if (statusDetailName is null)
            {
                return new List<int>();
            }
            // The checks run in order and the first match wins. Each one maps a bool to 1 for true
            // and 0 for false, in list order.
            if (statusDetailName == Properties.Resources.IntegratedDeteriorationAlarm_Warning)
            {
                return DeviceStatuses.Select(s => s.IntegratedDeteriorationWarningAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.IntegratedDeteriorationAlarm_Critical)
            {
                return DeviceStatuses.Select(s => s.IntegratedDeteriorationCriticalAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.Operation)
            {
                return DeviceStatuses.Select(s => s.IsOnOperation ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.OperationStop)
            {
                return DeviceStatuses.Select(s => s.IsOnOperationStop ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.DeviceError)
            {
                return DeviceStatuses.Select(s => s.IsDeviceError ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.InputCircuitError)
            {
                return DeviceStatuses.Select(s => s.IsInputCircuitError ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.FrequencyOutOfRangeError)
            {
                return MeasureStatuses.Select(s => s.IsFrequencyOutOfRangeError ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.VoltageValueOutOfRangeError)
            {
                return MeasureStatuses.Select(s => s.IsVoltageOutOfRangeError ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.CurrentValueOutOfRangeError)
            {
                return MeasureStatuses.Select(s => s.IsCurrentValueOutOfRangeError ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.MeasurementValueHolding)
            {
                return MeasureStatuses.Select(s => s.IsMeasurementValueHolding ? 1 : 0);
            }
            if (statusDetailName == Properties.Resources.NormalDataAcquisitionStatus)
            {
                return MeasureStatuses.Select(s => s.IsNormalDataAcquisitionStatus ? 1 : 0);
            }
            // The channel name is rebuilt for each comparison, for example a warning name followed
            // by " (CH1)", and must equal the display name exactly.
            if (statusDetailName == GetChannelExpression(Properties.Resources.DeteriorationAlarm_Warning, 1))
            {
                return Ch1MonitoringStatuses.Select(s => s.DeteriorationWarningAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == GetChannelExpression(Properties.Resources.DeteriorationAlarm_Critical, 1))
            {
                return Ch1MonitoringStatuses.Select(s => s.DeteriorationCriticalAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == GetChannelExpression(Properties.Resources.DeteriorationAlarm_Warning, 2))
            {
                return Ch2MonitoringStatuses.Select(s => s.DeteriorationWarningAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == GetChannelExpression(Properties.Resources.DeteriorationAlarm_Critical, 2))
            {
                return Ch2MonitoringStatuses.Select(s => s.DeteriorationCriticalAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == GetChannelExpression(Properties.Resources.DeteriorationAlarm_Warning, 3))
            {
                return Ch3MonitoringStatuses.Select(s => s.DeteriorationWarningAlarmOccured ? 1 : 0);
            }
            if (statusDetailName == GetChannelExpression(Properties.Resources.DeteriorationAlarm_Critical, 3))
            {
                return Ch3MonitoringStatuses.Select(s => s.DeteriorationCriticalAlarmOccured ? 1 : 0);
            }
            // A name that matches nothing yields an empty list, not an exception.
            return new List<int>();
        }

        /// <summary>
        /// 各チャンネルのステータス事象名を文字列で返す
        /// </summary>
        /// <param name="statusDetailName">ステータス事象名</param>
        /// <param name="channelNumber">チャンネル番号</param>
        /// <returns>チャンネル名付きのステータス事象名</returns>
        public static string GetChannelExpression(string statusDetailName, int channelNumber)
        {
            // A channel number outside 1 to 3 leaves the text empty, so channel 4 gives "Name ()".
            // That string never matches in GetValues.
            string channelText = string.Empty;
            if (channelNumber == 1)
            {
                channelText = channel1Text;
            }
            else if (channelNumber == 2)
            {
                channelText = channel2Text;
            }
            else if (channelNumber == 3)
            {
                channelText = channel3Text;
            }
            // For example, a name "Alarm" with channel 2 gives "Alarm (CH2)".
            return statusDetailName + " (" + channelText + ")";
        }
    }
}
