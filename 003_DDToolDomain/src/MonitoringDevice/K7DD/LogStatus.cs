/*
 * Reads a device's log state from bits 0 to 2 of a short status and turns the abnormal states into
 * message text. Only bits 0 and 1 feed GetErrorText; the buffer-full bit is exposed but adds no
 * message.
 */
namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// 監視ログ状態を保持するクラス
    /// </summary>
    public class LogStatus : StatusBase, IDeviceStatus
    {
        /// <summary>
        /// Internal, so only code in this assembly builds it, from a raw status.
        /// </summary>
        internal LogStatus(short status) :
            base(status)
        {
        }

        /// <summary>
        /// ログ採取が非実施か
        /// true: 非実施
        /// false:実施
        /// </summary>
        public bool IsDisabled => StatusBits.Get(0);

        /// <summary>
        /// ログ採取状態か
        /// true: ログ採取中
        /// false:ログ採取不可
        /// </summary>
        public bool IsCollecting => StatusBits.Get(1);

        /// <summary>
        /// ログバッファがオーバーフローしたかどうか
        /// true: 新規格納領域が無いため、最古データを上書き
        /// false:新規格納領域が有るため、上書きしていない
        /// </summary>
        public bool IsBufferFull => StatusBits.Get(2);

        /// <summary>
        /// エラー名の一覧を取得
        /// </summary>
        /// <returns>エラー名の一覧</returns>
        public string GetErrorText()
        {
            string errorText = string.Empty;
            // Both conditions are checked on their own. When log collection is disabled and also
            // not collecting, the two messages are joined by a blank line.
            if (IsDisabled)
            {
                errorText = Properties.Resources.LogDisabledOccured;
            }
            // The message is added when bit 1 is clear, so an all-zero status gives the
            // not-collecting message alone.
            if (IsCollecting == false)
            {
                if (errorText != string.Empty)
                {
                    errorText = errorText + Environment.NewLine + Environment.NewLine;
                }
                errorText += Properties.Resources.NotLogCollectingOccured;
            }

            return errorText;
        }
    }
}
