namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum LogTypes
    {
        /// <summary>
        /// Log A
        /// </summary>
        A,

        /// <summary>
        /// Log B
        /// </summary>
        B,

        /// <summary>
        /// 特徴量のログ
        /// </summary>
        Features,

        /// <summary>
        /// トリガ特徴量のログ
        /// </summary>
        Trigger,

        /// <summary>
        /// アナログ(トリガ特徴量を読み込む)ログ
        /// </summary>
        Analog,

        /// <summary>
        /// 低サンプリング波形のログ
        /// </summary>
        LowSamplingWaveform,
    }
}
