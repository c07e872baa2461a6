/*
 * Collects the per-feature analysis results together with the equipment's alarm timing and three
 * flags that record which workflow stages are finished. Assigning AlarmTiming stores the value and
 * then recomputes thresholds for every item through FeaturesAnalysisService.SetAlarmThresholds,
 * passing the live item list and the new timing. The recompute runs only from the AlarmTiming
 * setter, not when items change. It is skipped whenever the item list or any item's sample lists
 * are missing, which is the normal state during deserialization.
 */
using DDTool.Domain.MonitoringDevice;

using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DDTool.Application.FeaturesAnalysis;

[DataContract(Namespace = "")]
public class FeaturesAnalysisResults {
    /// <summary>
    /// 特徴量の分析結果
    /// </summary>
    [DataMember]
    internal List<FeaturesAnalysisResult> ItemsSource { get; private set; } = [];

    /// <summary>
    /// 特徴量の分析結果
    /// </summary>
    public IReadOnlyList<FeaturesAnalysisResult> Items => this.ItemsSource;

    /// <summary>
    /// 計測対象設備の動作条件
    /// </summary>
    [DataMember]
    public AlarmTimings AlarmTiming {
        // The getter returns the backing field directly and never triggers a recompute.
        get {
            return this.alarmTiming;
        }
        set {
            // The field must be assigned before SetAlarmThresholds runs, because the recompute
            // reads AlarmTiming back through the getter.
            this.alarmTiming = value;
            this.SetAlarmThresholds();
        }
    }

    /// <summary>
    /// Middle is the default only for instances built through the constructor. On deserialization
    /// the setter supplies the stored value instead.
    /// </summary>
    private AlarmTimings alarmTiming = AlarmTimings.Middle;

    /// <summary>
    /// データ取得工程が完了しているか
    /// </summary>
    /// <remarks>
    /// DeviceDetectorで特徴量を算出だけすれば、IsDataRegistrationCompletedをtrue、それ以外はfalseとする
    /// 特徴量ごとの計測データが一定数以上存在すれば、IsDataRegistrationCompletedをtrue、それ以外はfalseとする
    /// </remarks>
    [DataMember]
    public bool IsDataRegistrationCompleted { get; internal set; } = false;

    /// <summary>
    /// 特徴量の分析工程が完了しているか
    /// </summary>
    /// <remarks>
    /// 一つでも特徴量分析結果のIsSelectedにtrueが含まれていれば、IsFeaturesSelectionCompletedをtrue、それ以外はfalseとする
    /// 対象特徴量IDがApplicationSettingFileに設定されていれば、IsFeaturesSelectionCompletedをtrue、それ以外はfalseとする
    /// </remarks>
    [DataMember]
    public bool IsFeaturesSelectionCompleted { get; internal set; } = false;

    /// <summary>
    /// アラーム設定値の算出工程が完了しているか
    /// </summary>
    /// <remarks>
    /// 一つでも特徴量分析結果のAlarmThresholds.Thresholdsにデフォルト値（旧ソフトの「0」）以外が含まれていれば、IsAlarmThresholdCalculationCompletedをtrue、それ以外はfalseとする
    /// 対象特徴量IDに該当する特徴量へファイルに設定された値が設定されていれば、IsAlarmThresholdCalculationCompletedをtrue、それ以外はfalseとする
    /// </remarks>
    [DataMember]
    public bool IsAlarmThresholdCalculationCompleted { get; internal set; } = false;

    /// <summary>
    /// インスタンスを初期化する
    /// </summary>
    internal FeaturesAnalysisResults() {

    }

    private void SetAlarmThresholds() {
        // DataContractSerializer reads members in alphabetical order by default, so AlarmTiming is
        // set before ItemsSource. Initializers do not run during deserialization, so ItemsSource
        // is still null at that point; this guard makes that early setter call a no-op.
        if(this.ItemsSource == null) {
            // Itemsが未生成の場合は無視する
            return;
        }
        else if(this.Items.Any(item => item.NormalData == null || item.AbnormalData == null)) {
            // 計測データが含まれていない場合は無視する
            return;
        }

        // ItemsをsetterでUndoRedoで状態識別される頻度で、アラーム値再生成を走らせたくないため
        FeaturesAnalysisService.SetAlarmThresholds(this.ItemsSource, this.AlarmTiming);
    }
}
