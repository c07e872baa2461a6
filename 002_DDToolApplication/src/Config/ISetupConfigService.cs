namespace DDTool.Application.Config
{
    /// <summary>
    /// 全般設定サービスのインタフェース
    /// </summary>
    public interface ISetupConfigService
    {
        /// <summary>
        /// カルチャー情報のText取得
        /// </summary>
        /// <returns>カルチャー情報のText</returns>
        string GetCultuerInfoText();
    }
}
