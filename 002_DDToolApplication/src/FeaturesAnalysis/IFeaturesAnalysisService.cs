using DDTool.Application.Common.Interface;
using DDTool.Application.Machine;

namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// 特徴量分析サービスクラスのインタフェース
    /// </summary>
    public interface IFeaturesAnalysisService : IApplicationService
    {
        /// <summary>
        /// 機械異常データ又はトリガー特徴量データが未登録の場合にfalseを返却する
        /// 共通の知見を利用して、特徴量分析を実施は可能ではあるものの、対象の知見に異常クラスの登録が無い場合は当該処理で登録を行う
        /// </summary>
        /// <param name="machineAndDeviceId">機械と計測器ID</param>
        /// <returns>機械異常データ又はトリガー特徴量データが未登録の場合にfalseを返却する</returns>
        bool CanStartFeaturesAnalysis(Guid machineAndDeviceId);

        /// <summary>
        /// 計測器のメモリから読み込んだ情報があるかを行い、あれば、正規化確認のOK/NGの確認を実施したかを確認する
        /// </summary>
        /// <param name="machine">機械と計測器</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        /// <param name="isNormalDataChanged">一定周期機械異常データの再登録か</param>
        /// <returns>計測器のメモリから読み込んだ一定周期機械異常データを参照してる場合は、正規化後の標準偏差及び平均値の確認を実施する必要があることからtrue、その他はfalse</returns>
        bool NeedDataChangeConfirmation(DDTool.Application.Machine.Machine machine, Guid abnormalConditionId, bool isNormalDataChanged);

        /// <summary>
        /// 特徴量選択の完了設定を行う
        /// </summary>
        /// <param name="machine">対象のメタデータ</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        void CompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId);

        /// <summary>
        /// 特徴量選択の未完了設定を行う
        /// </summary>
        /// <param name="machine">対象のメタデータ</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        void DiscompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId);

        /// <summary>
        /// アラームしきい値の計算が完了したように設定を行う
        /// </summary>
        /// <param name="machine">対象のメタデータ</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        void CompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId);

        /// <summary>
        /// アラームしきい値の計算が完了していないように設定を行う
        /// </summary>
        /// <param name="machine">対象のメタデータ</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        void DiscompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId);

        /// <summary>
        /// 計測器のメモリに登録されている最小値及び最大値を登録する
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        /// <param name="minValues">特徴量毎の最小値のデータ一覧</param>
        /// <param name="maxValues">特徴量毎の最大値のデータ一覧</param>
        void RegisterValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition, List<double> minValues, List<double> maxValues);

        /// <summary>
        /// 計測器のメモリに登録されている最小値及び最大値の情報をクリアする
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        void ClearValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition);

        /// <summary>
        /// 計測器のメモリから読み込んだ最小値及び最大値のファイルが格納されているパスを取得する
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        /// <returns>計測器のメモリから読み込んだ最小値及び最大値のファイルが格納されているパス</returns>
        string GetFilePathOfValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition);

        /// <summary>
        /// 計機械異常データ及びトリガー特徴量データの分析に用いる特徴量のフィルタ結果を保存する
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        /// <param name="filePath">計測器設定取込ファイル</param>
        void RegisterApplicationSettingFile(AbnormalCondition abnormalCondition, string filePath);

        /// <summary>
        /// 特徴量分析設定ファイルを削除する
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        void DeleteApplicationSettingFile(AbnormalCondition abnormalCondition);

        /// <summary>
        /// 特徴量分析設定ファイルのパスを取得する
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        /// <returns>特徴量分析設定ファイルのパス</returns>
        string GetApplicationSettingFilePath(AbnormalCondition abnormalCondition);

        /// <summary>
        /// 手動で特徴量分析を行う
        /// </summary>
        /// <param name="abnormalCondition">異常条件</param>
        void AnalyzeManually(AbnormalCondition abnormalCondition);
    }
}
