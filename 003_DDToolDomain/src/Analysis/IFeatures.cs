namespace DDTool.Domain.Analysis
{

    /// <summary>
    /// ロジックドメイン用の特徴量インタフェース
    /// </summary>
    public interface IFeatures
    {
        /// <summary>
        /// 特徴量名を取得する。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 表記情報を取得する。
        /// 表記情報には body、index、 subscript がある。
        /// </summary>
        FeatureSymbol Symbol { get; }
    }
}
