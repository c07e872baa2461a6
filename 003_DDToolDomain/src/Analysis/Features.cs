/*
 * Identifies a feature by its symbol, and lets DataContract serialization round-trip the listed
 * device-specific subclasses through a member typed as Features. Equality and hashing both use
 * only the symbol's Body, Subscript and ChannelIndex. Two instances with different Name values but
 * the same three symbol parts therefore compare equal and land in the same hash bucket.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// 特徴量
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(MonitoringDevice.K7DD.K7ddFeatures))]
    [KnownType(typeof(MonitoringDevice.K7GE.K7geFeatures))]
    [KnownType(typeof(MonitoringDevice.K6CM.K6cmFeatures))]
    [KnownType(typeof(MonitoringDevice.K6PM.K6pmFeatures))]
    [KnownType(typeof(MonitoringDevice.K7TM.K7tmFeatures))]
    [KnownType(typeof(MonitoringDevice.KM.KmMeasurements))]
    public class Features : IFeatures
    {
        /// <summary>
        /// 特徴量名
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// 特徴量記号
        /// </summary>
        [DataMember]
        public FeatureSymbol Symbol { get; private set; }

        /// <summary>
        /// 特徴量のコンストラクタ
        /// </summary>
        /// <param name="name">特徴量名</param>
        /// <param name="symbol">特徴量記号</param>
        public Features(string name, FeatureSymbol symbol)
        {
            Name = name;
            Symbol = symbol;
        }

        /// <summary>
        /// 等価演算子(==)
        /// </summary>
        /// <param name="a">Features型オブジェクト</param>
        /// <param name="b">Features型オブジェクト</param>
        /// <returns></returns>
        public static bool operator ==(Features? a, Features? b)
        {
            // EqualityComparer<Features>.Default handles nulls before it calls Equals: both null
            // gives true and exactly one null gives false, so the operator never throws on null
            // operands.
            return EqualityComparer<Features>.Default.Equals(a, b);
        }

        /// <summary>
        /// 非等価演算子(!=)
        /// </summary>
        /// <param name="a">Features型オブジェクト</param>
        /// <param name="b">Features型オブジェクト</param>
        /// <returns></returns>
        public static bool operator !=(Features? a, Features? b)
        {
            return !(a == b);
        }

        /// <summary>
        /// 同じかどうか
        /// </summary>
        /// <param name="obj">比較対象オブジェクト</param>
        /// <returns>同じならTrue</returns>
        public override bool Equals(object? obj)
        {
            // Any object that is not a Features, including null, is unequal; a subclass instance
            // still matches a base instance when the three symbol parts agree.
            if (obj is not Features b) { return false; }

            return
                Symbol.Body == b.Symbol.Body &&
                Symbol.Subscript == b.Symbol.Subscript &&
                Symbol.ChannelIndex == b.Symbol.ChannelIndex;
        }

        /// <summary>
        /// ハッシュ値を取得する
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal instances always hash
            // alike; changing only one of the two methods would break dictionary and set lookups.
            return HashCode.Combine(Symbol.Body, Symbol.Subscript, Symbol.ChannelIndex);
        }
    }
}
