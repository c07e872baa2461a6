/*
 * Builds the catalogue of K7TM measurement features, where each K7tmFeatures pairs a display name
 * and a FeatureSymbol with the offset of its value register within a channel.
 * GetAllLoggingFeatures emits six features per channel in a fixed order. GetEvaluationFeatures
 * narrows that list to one channel and drops the power feature. GetDecimalPlace picks a display
 * precision from the symbol body. Create sets that body to the K7tmFeaturesIndexes member name, so
 * both the filter and the precision switch depend on that naming.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Properties;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// K7TMで測定可能な特徴量に関する情報
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(K7tmFeatures))]
    public class K7tmFeatures : Features
    {
        /// <summary>
        /// 新規特徴量情報生成用のコンストラクタ
        /// </summary>
        /// <param name="name">特徴量の名称</param>
        /// <param name="symbol">特徴量の記号</param>
        /// <param name="id">チャネル先頭からの測定値レジスタのオフセット(K7tmFeaturesIndexes)</param>
        public K7tmFeatures(string name, FeatureSymbol symbol, int id) : base(name, symbol)
        {
            // The offset is kept as a plain int, cast from the enum in Create, and serialized
            // through the DataMember below.
            Id = id;
        }

        /// <summary>
        /// 測定値レジスタのオフセット
        /// </summary>
        [DataMember]
        public int Id { get; private set; }
    }

    /// <summary>
    /// K7TMの特徴量データを取得するためのクラス
    /// </summary>
    public static class K7tmFeaturesSource
    {
        /// <summary>
        /// チャネルごとのロギング対象特徴量を返す
        /// </summary>
        /// <param name="maximumChannel">チャネル数</param>
        public static List<K7tmFeatures> GetAllLoggingFeatures(int maximumChannel)
        {
            var allFeatures = new List<K7tmFeatures>();
            // Channels are numbered from 1, so a maximumChannel of 0 or less gives an empty list.
            // For 2 channels the list holds 12 features: CH1's six, then CH2's six.
            for (int ch = 1; ch <= maximumChannel; ch++)
            {
                allFeatures.Add(Create(FeaturesResources.RRVCR, K7tmFeaturesIndexes.RRVCR, ch));
                allFeatures.Add(Create(FeaturesResources.VolV, K7tmFeaturesIndexes.VOLV, ch));
                allFeatures.Add(Create(FeaturesResources.CurV, K7tmFeaturesIndexes.CURV, ch));
                allFeatures.Add(Create(FeaturesResources.Power, K7tmFeaturesIndexes.POWER, ch));
                allFeatures.Add(Create(FeaturesResources.PowerChangeRate, K7tmFeaturesIndexes.POWER_CR, ch));
                allFeatures.Add(Create(FeaturesResources.Temperature, K7tmFeaturesIndexes.TEMPERATURE, ch));
            }

            return allFeatures;
        }

        /// <summary>
        /// リファレンス抵抗値登録の評価中に監視する、指定チャネルの特徴量を返す
        /// </summary>
        /// <param name="channelNumber">チャネル番号(1始まり)</param>
        public static List<K7tmFeatures> GetEvaluationFeatures(int channelNumber)
        {
            // Channels 1 through channelNumber are built and only the last one is kept. For
            // channel 3, 18 features are built and CH3's RRVCR, VOLV, CURV, POWER_CR and
            // TEMPERATURE remain. A channelNumber below 1 gives an empty list.
            return GetAllLoggingFeatures(channelNumber)
                .Where(x => x.Symbol.ChannelIndex == channelNumber && x.Symbol.Body != nameof(K7tmFeaturesIndexes.POWER))
                .ToList();
        }

        /// <summary>
        /// 特徴量の小数点以下桁数を返す
        /// </summary>
        public static int GetDecimalPlace(IFeatures? features)
        {
            // A null features makes the switch value null, which falls to the default.
            switch (features?.Symbol.Body)
            {
                case nameof(K7tmFeaturesIndexes.RRVCR):
                case nameof(K7tmFeaturesIndexes.VOLV):
                case nameof(K7tmFeaturesIndexes.CURV):
                case nameof(K7tmFeaturesIndexes.POWER_CR):
                    return 1;
                // Power, temperature and any symbol not listed above show whole numbers.
                default:
                    return 0;
            }
        }

        private static K7tmFeatures Create(string name, K7tmFeaturesIndexes index, int channelNumber)
        {
            // The name reads "CH2 " followed by the resource text. The symbol body is the enum
            // member's name, which the nameof comparisons match, and the symbol's other two text
            // parts are empty.
            return new K7tmFeatures($"CH{channelNumber} {name}", new FeatureSymbol(index.ToString(), string.Empty, string.Empty, channelNumber), (int)index);
        }
    }
}
