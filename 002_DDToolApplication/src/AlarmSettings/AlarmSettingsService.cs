/*
 * Builds and merges K7dd alarm settings. Default creation joins the voltage, current and other
 * feature lists and, unless the device reports over-picking, rebuilds the device's AlarmInfos from
 * them with default thresholds. CanMarge checks candidates against a base entry by classification
 * and feature symbol. Marge folds the entries that share the first entry's classification into
 * one, keeping the lowest levels for Upper and the highest otherwise.
 */
using DDTool.Application.Project;
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.AlarmSettings
{
    /// <summary>
    /// アラーム設定画面
    /// </summary>
    public class AlarmSettingsService : IAlarmSettingsService
    {
        private readonly IProjectService projectService;

        /// <summary>
        /// Reached only through the interface; it forwards to CanOperate below, which always
        /// returns true.
        /// </summary>
        bool Common.Interface.IApplicationService.CanOperate => this.CanOperate();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="projectService">プロジェクトサービス</param>
        public AlarmSettingsService(IProjectService projectService)
        {
            this.projectService = projectService;
        }

        /// <summary>
        /// 基準値の登録とデフォルトのアラームしきい値を使ってアラームリストを作成する
        /// </summary>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="voltageFeatures">電圧FFT特徴量一覧</param>
        /// <param name="currentFeatures">電流FFT特徴量一覧</param>
        /// <param name="otherFeatures">通信計測特徴量一覧</param>
        void IAlarmSettingsService.CreateAlarmInfosByDefaultAlarmThresholds(K7dd k7dd, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> otherFeatures)
        {
            // Only voltageFeatures may be null here and is swapped for an empty list; Concat is
            // lazy, so the joined sequence is enumerated again by each consumer below.
            var analyzedFeatures = new List<IFeatures>().Concat(
                        voltageFeatures ?? new List<IFeatures>()).Concat(
                        currentFeatures).Concat(
                        otherFeatures);

            // When the device reports over-picking for the combined features, the method returns
            // before anything is cleared, so the existing AlarmInfos stay as they were.
            if (analyzedFeatures == null || K7dd.IsOverPicking(analyzedFeatures))
            {
                return;
            }

            AlarmSettingsService.UpdateAlarmInfos(k7dd, analyzedFeatures);
        }

        /// <summary>
        /// アラーム設定一覧を更新する
        /// </summary>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="features">指定する特徴量</param>
        void IAlarmSettingsService.UpdateAlarmInfos(K7dd k7dd, IEnumerable<IFeatures> features)
        {
            AlarmSettingsService.UpdateAlarmInfos(k7dd, features);
        }

        /// <summary>
        /// マージ可能かどうか
        /// </summary>
        /// <param name="margeBase">マージ元</param>
        /// <param name="margeCandidates">マージ先</param>
        /// <returns>マージ位置ごとに結果を返却(true:問題なし、false:不整合あり)</returns>
        List<bool> IAlarmSettingsService.CanMarge(AlarmInfo margeBase, IEnumerable<AlarmInfo> margeCandidates)
        {
            var results = new List<bool>();
            if (!margeCandidates.Any())
            {
                return results;
            }

            // One result per candidate in input order, so result i belongs to candidate i; e.g. a
            // base of Upper with symbol S against [null, Upper S, Upper T] gives [false, true,
            // false].
            foreach (var candidate in margeCandidates)
            {
                if (candidate is null)
                {
                    results.Add(false);
                    continue;
                }

                // アラームしきい値は分類と単位が一致していれば差異を吸収するので不問
                // 同一の分類
                if (candidate.AlarmClassification != margeBase.AlarmClassification)
                {
                    results.Add(false);
                    continue;
                }

                // 特徴量は分類、単位、計測器、演算方法、計算式が一致している
                if (candidate.Features.Symbol != margeBase.Features.Symbol)
                {
                    results.Add(false);
                    continue;
                }

                results.Add(true);
            }

            return results;
        }

        /// <summary>
        /// アラーム設定リストをマージする(アラームしきい値：セット設定最大)
        /// </summary>
        /// <param name="targets">マージ対象</param>
        /// <returns>マージ後アラーム設定リスト</returns>
        AlarmInfo IAlarmSettingsService.Marge(IEnumerable<AlarmInfo> targets)
        {
            // An empty set throws, since there is no first entry to act as the base.
            if (!targets.Any())
            {
                throw new ArgumentException();
            }

            // The first entry sets the classification; entries with another classification are
            // skipped, and symbols are not checked here, since CanMarge covers that.
            var baseInfo = targets.First();
            var warningLevels = new List<double>();
            var criticalLevels = new List<double>();
            foreach (var target in targets)
            {
                if (target.AlarmClassification == baseInfo.AlarmClassification)
                {
                    warningLevels.Add(target.AlarmThresholds.WarningLevel);
                    criticalLevels.Add(target.AlarmThresholds.CriticalLevel);
                }
            }

            // E.g. Upper warnings 80 and 70 give 70 and critical levels 95 and 90 give 90; for any
            // other classification the maxima, 80 and 95, would be kept.
            if (baseInfo.AlarmClassification == Domain.MonitoringDevice.AlarmClassifications.Upper)
            {
                var warningLevel = (warningLevels.Any()) ? warningLevels.Min() : default;
                var criticalLevel = (criticalLevels.Any()) ? criticalLevels.Min() : default;
                return new AlarmInfo(baseInfo, warningLevel, criticalLevel);
            }
            else
            {
                var warningLevel = (warningLevels.Any()) ? warningLevels.Max() : default;
                var criticalLevel = (criticalLevels.Any()) ? criticalLevels.Max() : default;
                return new AlarmInfo(baseInfo, warningLevel, criticalLevel);
            }
        }

        /// <summary>
        /// 当該サービスが操作可能かどうか
        /// </summary>
        /// <returns>操作可能かどうか</returns>
        private bool CanOperate()
        {
            return true;
        }

        /// <summary>
        /// アラーム設定リストを更新する
        /// </summary>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="features">計測器元</param>
        private static void UpdateAlarmInfos(K7dd k7dd, IEnumerable<IFeatures> features)
        {
            // Clearing first makes the list hold exactly one entry per given feature, in feature
            // order; a feature given twice gets two entries.
            k7dd.AlarmInfos.Clear();

            foreach (var feature in features)
            {
                // Every entry starts as Upper with the K7dd default as both warning and critical
                // level, bounded by the K7dd minimum and maximum; decimal places come from the
                // device per feature.
                k7dd.AlarmInfos.Add(new AlarmInfo(
                    feature,
                    k7dd.GetDecimalPlace(feature),
                    Domain.MonitoringDevice.AlarmClassifications.Upper,
                    K7dd.DefaultAlarmThreshold,
                    K7dd.DefaultAlarmThreshold,
                    K7dd.MinimumAlarmThreshold,
                    K7dd.MaximumAlarmThreshold));
            }
        }
    }
}
