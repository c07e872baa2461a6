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
    }
}
