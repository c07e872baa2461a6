namespace DDTool.Application.AlarmSettings
{
    public enum AlarmSettingsTypes
    {
        /// <summary>
        /// アラーム設定(全特徴量)画面
        /// </summary>
        AllFeatures = 0,

        /// <summary>
        /// アラーム設定(特徴量分析結果単位)画面
        /// </summary>
        FeaturesAnalysisResults = 1,
        /// <summary>
        /// アラーム設定(計測器の既定値・推奨値)画面
        /// </summary>
        DefaultSettings = 2,
    }
}
