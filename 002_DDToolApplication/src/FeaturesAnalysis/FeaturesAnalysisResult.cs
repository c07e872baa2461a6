/*
 * Holds the analysis outcome for one feature: the feature, its display decimal places, the normal
 * and abnormal samples with their min and max, a score, a selection flag, the alarm classification
 * and two alarm threshold objects. The type is a data contract. NormalData and AbnormalData carry
 * no DataMember, so they are never serialized. DataContractSerializer does not run constructors or
 * property initializers, so after deserialization those two lists are null rather than empty.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice;

using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DDTool.Application.FeaturesAnalysis;

[DataContract(Namespace = "")]
public class FeaturesAnalysisResult : Entity {
    /// <summary>
    /// 特徴量
    /// </summary>
    [DataMember]
    public Features Features { get; private set; }

    /// <summary>
    /// 小数点以下の桁数
    /// </summary>
    [DataMember]
    public int DecimalPlace { get; set; } = 0;

    /// <summary>
    /// 正常データ
    /// </summary>
    public List<double> NormalData { get; internal set; } = [];

    /// <summary>
    /// 異常データ
    /// </summary>
    public List<double> AbnormalData { get; internal set; } = [];

    /// <summary>
    /// 正常データ最小値
    /// </summary>
    [DataMember]
    public double NormalDataMin { get; internal set; } = 0.0;

    /// <summary>
    /// 正常データ最大値
    /// </summary>
    [DataMember]
    public double NormalDataMax { get; internal set; } = 0.0;

    /// <summary>
    /// 異常データ最小値
    /// </summary>
    [DataMember]
    public double AbnormalDataMin { get; internal set; } = 0.0;

    /// <summary>
    /// 異常データ最大値
    /// </summary>
    [DataMember]
    public double AbnormalDataMax { get; internal set; } = 0.0;

    /// <summary>
    /// スコア
    /// </summary>
    [DataMember]
    public double Score { get; internal set; } = 0.0;

    /// <summary>
    /// 選択されているかどうか
    /// </summary>
    [DataMember]
    public bool IsSelected { get; set; } = false;

    /// <summary>
    /// アラーム分類
    /// </summary>
    [DataMember]
    public AlarmClassifications AlarmClassification { get; internal set; }

    /// <summary>
    /// 算出されたアラーム値
    /// </summary>
    [DataMember]
    public AlarmThresholds CalculatedAlarmThresholds { get; internal set; }

    /// <summary>
    /// 調整後のアラーム値（判定ロジックなどで先頭や末尾を使用しない場合などは再度設定する）
    /// </summary>
    [DataMember]
    public AlarmThresholds AdjustedAlarmThresholds { get; internal set; }

    /// <summary>
    /// インスタンスを初期化する
    /// </summary>
    public FeaturesAnalysisResult(Features features, int decimalPlace, double minimumAlarmThreshold, double maximumAlarmThreshold) : base(System.Guid.NewGuid()) {
        // Calculated and Adjusted thresholds are built as two separate objects from the same
        // bounds. This lets AdjustedAlarmThresholds be reset later while CalculatedAlarmThresholds
        // keeps the original computed range.
        this.Features = features;
        this.DecimalPlace = decimalPlace;
        this.CalculatedAlarmThresholds = new AlarmThresholds(minimumAlarmThreshold, maximumAlarmThreshold);
        this.AdjustedAlarmThresholds = new AlarmThresholds(minimumAlarmThreshold, maximumAlarmThreshold);
    }
}
