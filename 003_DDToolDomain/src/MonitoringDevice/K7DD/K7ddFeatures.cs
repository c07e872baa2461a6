using DDTool.Domain.Analysis;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// K7DDで測定可能な電気量に関する情報
    /// </summary>
    [DataContract(Namespace = "")]
    public class K7ddFeatures : Features
    {
        /// <summary>
        /// 測定量IDの取得
        /// </summary>
        /// <returns>測定量ID</returns>
        [DataMember]
        public int Id { get; private set; }

        /// <summary>
        /// 新規測定量情報生成用のコンストラクタ
        /// </summary>
        /// <param name="name">測定量の名称</param>
        /// <param name="symbol">測定量の記号</param>
        /// <param name="id">測定量ID(K7DD依存)</param>
        public K7ddFeatures(string name, FeatureSymbol symbol, int id) : base(name, symbol)
        {
            Id = id;
        }
    }
}
