using DDTool.Application.Common.Interface;

namespace DDTool.Application.MachineConditionData
{
    /// <summary>
    /// 機械異常データサービスクラスのインタフェース
    /// </summary>
    public interface IMachineConditionDataService : IApplicationService
    {
        /// <summary>
        /// 一定周期機械独自データ登録が完了したイベント
        /// </summary>
        event EventHandler? NormalDataRegistered;

        /// <summary>
        /// 一定周期機械独自データ及び異常データ登録が完了したイベント
        /// </summary>
        event EventHandler? NormalAndAbnormalDataRegistered;

        /// <summary>
        /// 一定周期機械独自データ登録が消去したイベント
        /// </summary>
        event EventHandler? NormalDataUnregistered;

        /// <summary>
        /// 異常データ登録が消去したイベント
        /// </summary>
        event EventHandler? AbnormnalDataUnregistered;

        /// <summary>
        /// 一定周期機械独自データファイル読み込みが完了したイベント
        /// 再登録は未登録状態から登録済み状態へ遷移した時以外はイベントが発火しない
        /// </summary>
        event EventHandler? NormalDataLoaded;

        /// <summary>
        /// 異常データファイル読み込みが完了したイベント
        /// 再登録は未登録状態から登録済み状態へ遷移した時以外はイベントが発火しない
        /// </summary>
        event EventHandler? AbnormalDataLoaded;

        /// <summary>
        /// 機械計測器に一定周期機械独自データを登録する
        /// </summary>
        /// <param name="machineAndDeviceId">機械ID</param>
        /// <param name="data">ロギングデータ</param>
        /// <param name="captureDateTime">キャプチャしてからの日時</param>
        void RegisterNormalData(Guid machineAndDeviceId, List<List<short>> data, DateTime captureDateTime);

        /// <summary>
        /// 機械計測器に指定したファイルから読み込んだ一定周期機械独自データファイルを登録する
        /// </summary>
        /// <param name="machineAndDeviceId">機械ID</param>
        /// <param name="filePath">機械異常データファイルのパス</param>
        void RegisterNormalDataFromFile(Guid machineAndDeviceId, string filePath);

        /// <summary>
        /// 機械計測器の機械異常データを消去する
        /// </summary>
        /// <param name="machineAndDeviceId">機械計測器ID</param>
        void UnregisterNormalData(Guid machineAndDeviceId);

        /// <summary>
        /// 機械計測器に異常データを登録する
        /// </summary>
        /// <param name="machineAndDeviceId">機械ID</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        /// <param name="data">ロギングデータ</param>
        /// <param name="captureDateTime">キャプチャしてからの日時</param>
        void RegisterAbnormalData(Guid machineAndDeviceId, Guid abnormalConditionId, List<List<short>> data, DateTime captureDateTime);

        /// <summary>
        /// 機械計測器に指定したファイルから読み込んだ異常データファイルを登録する
        /// </summary>
        /// <param name="machineAndDeviceId">機械ID</param>
        /// <param name="abnormalConditionId">異常条件ID</param>
        /// <param name="filePath">機械異常データファイルのパス</param>
        void RegisterAbnormalDataFromFile(Guid machineAndDeviceId, Guid abnormalConditionId, string filePath);

        /// <summary>
        /// 機械計測器の機械異常データを消去する
        /// </summary>
        /// <param name="machineAndDeviceId">機械異常データID</param>
        /// <param name="abnormalConditionId">異常条件ID(機械ID以下で保全履歴データからログ出力を行う場合はnull)</param>
        void UnregisterAbnormalData(Guid machineAndDeviceId, Guid? abnormalConditionId);

        /// <summary>
        /// 機械計測器に直近の測定値データを登録する
        /// </summary>
        /// <param name="machineId">機械ID</param>
        /// <param name="data">ロギングデータ</param>
        /// <param name="captureDateTime">キャプチャしてからの日時</param>
        /// <returns>正常終了の場合はtrue、その他はfalse</returns>
        bool RegisterCurrentData(Guid machineId, List<List<short>> data, DateTime captureDateTime);

        /// <summary>
        /// 機械計測器に直近の測定値ファイルを登録する
        /// </summary>
        /// <param name="machineId">機械計測器ID</param>
        /// <param name="filePath">機械異常データファイルのパス</param>
        /// <returns>正常終了の場合はtrue、その他はfalse</returns>
        bool RegisterCurrentDataFromFile(Guid machineId, string filePath);

        /// <summary>
        /// 機械計測器に登録されている直近の測定値データを消去する
        /// </summary>
        /// <param name="machineId">機械計測器ID</param>
        /// <param name="captureDateTime">キャプチャしてからの日時</param>
        void UnregisterCurrentData(Guid machineId, DateTime captureDateTime);

        /// <summary>
        /// 機械計測器に登録されている機械異常データ(機械異常データおよび異常データ)が、保管されているパスを取得する
        /// </summary>
        /// <param name="machineAndDeviceId">機械計測器ID</param>
        /// <returns>機械異常データ(機械異常データおよび異常データ)が保管されているパスを文字列で返却</returns>
        string GetNormalMachineConditionDataPath(Guid machineAndDeviceId);

        /// <summary>
        /// 機械計測器に登録されている機械異常データ(機械異常データおよび異常データ)が、保管されているパスを取得する
        /// </summary>
        /// <param name="machineAndDeviceId">機械計測器ID</param>
        /// <param name="abnormalConditionId">異常条件ID(機械ID以下で保全履歴データからログ出力を行う場合はnull)</param>
        /// <returns>機械異常データ(機械異常データおよび異常データ)が保管されているパスを文字列で返却</returns>
        string GetAbnormalMachineConditionDataPath(Guid machineAndDeviceId, Guid abnormalConditionId);

        /// <summary>
        /// 機械計測器にトリガ-特徴量を登録する
        /// </summary>
        /// <param name="machineAndDeviceId">機械計測器ID</param>
        /// <param name="triggerData">トリガ-特徴量</param>
        void RegisterTriggerFeatures(Guid machineAndDeviceId, List<List<short>> triggerData);

        /// <summary>
        /// 機械計測器にトリガ-特徴量ファイルを登録する
        /// </summary>
        /// <param name="machineAndDeviceId">機械計測器ID</param>
        /// <param name="filePath">機械異常データファイルのパス</param>
        void RegisterTriggerFeaturesFromFile(Guid machineAndDeviceId, string filePath);
    }

    /// <summary>
    /// 機械異常データの分類
    /// </summary>
    public enum MachineConditionDataClassifications
    {
        /// <summary>
        /// 機械異常データ収集(正常状態)を行ったもの
        /// </summary>
        Normal,

        /// <summary>
        /// 機械異常データ収集(異常状態)を行ったもの
        /// </summary>
        Abnormal,

        /// <summary>
        /// 直近の測定値を参照したもの
        /// </summary>
        Current,
    }
}
