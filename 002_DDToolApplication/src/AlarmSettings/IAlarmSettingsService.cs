using DDTool.Application.Common.Interface;
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.AlarmSettings
{
    /// <summary>
    /// アラーム設定画面
    /// </summary>
    public interface IAlarmSettingsService : IApplicationService
    {
        /// <summary>
        /// 基準値の登録とデフォルトのアラームしきい値を使ってアラームリストを作成する
        /// </summary>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="voltageFeatures">電圧FFT特徴量一覧</param>
        /// <param name="currentFeatures">電流FFT特徴量一覧</param>
        /// <param name="otherFeatures">通信計測特徴量一覧</param>
        void CreateAlarmInfosByDefaultAlarmThresholds(K7dd k7dd, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> otherFeatures);

        /// <summary>
        /// アラーム設定一覧を更新する
        /// </summary>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="features">計測器元</param>
        void UpdateAlarmInfos(K7dd k7dd, IEnumerable<IFeatures> features);

        /// <summary>
        /// マージ可能かどうか
        /// </summary>
        /// <param name="margeBase">マージ元</param>
        /// <param name="margeCandidates">マージ先</param>
        /// <returns>マージ位置ごとに結果を返却(true:問題なし、false:不整合あり)</returns>
        List<bool> CanMarge(AlarmInfo margeBase, IEnumerable<AlarmInfo> margeCandidates);

        /// <summary>
        /// アラーム設定リストをマージする(アラームしきい値：セット設定最大)
        /// </summary>
        /// <param name="targets">マージ対象</param>
        /// <returns>マージ後アラーム設定リスト</returns>
        AlarmInfo Marge(IEnumerable<AlarmInfo> targets);
    }
}
