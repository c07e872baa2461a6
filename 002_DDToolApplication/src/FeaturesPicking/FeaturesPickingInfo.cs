using System.Runtime.Serialization;

namespace DDTool.Application.FeaturesPicking {
    /// <summary>
    /// 特徴量の選択結果情報
    /// </summary>
    [DataContract(Namespace = "")]
    public class FeaturesPickingInfo {
        /// <summary>
        /// 指定された位置情報に対して取得した特徴量に対してピックアップされた特徴量インデックス情報
        /// </summary>
        [DataMember]
        public Dictionary<Guid, List<int>> PickedFeatureAnalysisIndexesWithAbnormalId { get; set; }
            = new Dictionary<Guid, List<int>>();
    }
}
