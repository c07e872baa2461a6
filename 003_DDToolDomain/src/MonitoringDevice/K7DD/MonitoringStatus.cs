/*
 * Exposes two deterioration alarm flags, warning and critical, from bits 0 and 1 of a monitoring
 * status. K7ddStatuses keeps one list of these for each of its three channels. It charts them
 * under the names from GetStatusDetailNames with a channel suffix added.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// 監視ステータス情報
    /// </summary>

    public class MonitoringStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// Internal, so only code in this assembly builds it, from a raw status.
        /// </summary>
        internal MonitoringStatus(short status) : base(status)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks>
        /// テストデータ作成時に使用
        /// </remarks>
        /// <param name="deteriorationWarningAlarmOccured">劣化警報（注意）状態か</param>
        /// <param name="deteriorationCriticalAlarmOccured">劣化警報（異常）状態か</param>
        public MonitoringStatus(bool deteriorationWarningAlarmOccured, bool deteriorationCriticalAlarmOccured) : base(0)
        {
            // Written to bits 0 and 1, the same bits the two properties below read back.
            this.StatusBits.Set(0, deteriorationWarningAlarmOccured);
            this.StatusBits.Set(1, deteriorationCriticalAlarmOccured);
        }

        /// <summary>
        /// 劣化警報（注意）状態か
        /// </summary>
        public bool DeteriorationWarningAlarmOccured => this.StatusBits.Get(0);

        /// <summary>
        /// 劣化警報（異常）状態か
        /// </summary>
        public bool DeteriorationCriticalAlarmOccured => this.StatusBits.Get(1);

        /// <summary>
        /// 監視ステータスの名称一覧を取得
        /// </summary>
        /// <returns>監視ステータスの名称一覧</returns>
        public static IEnumerable<string> GetStatusDetailNames()
        {
            // Warning comes before critical, matching bits 0 and 1; the channel suffix is added
            // elsewhere.
            List<string> statusNames = new List<string>
            {
                Properties.Resources.DeteriorationAlarm_Warning,
                Properties.Resources.DeteriorationAlarm_Critical
            };
            return (statusNames);
        }

        /// <summary>
        /// エラー名の一覧を取得
        /// </summary>
        /// <returns>エラー名の一覧</returns>
        public string GetErrorText()
        {
            // Always empty, so deterioration alarms never appear in error text.
            return string.Empty;
        }
    }
}
