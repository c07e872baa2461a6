/*
 * Declares the K6pm device operations on top of ICommunicationService, with the same event and
 * IsInCommunicationProcess names as the K6cm service. Initial and alarm settings come in
 * read/write pairs addressed by IPAddress and a K6pm object. Mode-change commands (sensor search,
 * registration cancel, position adjustment, monitoring), the max-temperature reset and sensor
 * position registration are addressed by IPAddress alone, plus a sensor number where needed.
 * Status, sensor data, register status, thresholds and temperature readings take only the K6pm
 * object and a cancel id, with no IPAddress argument. Each call carries a Guid cancelId usable
 * with the inherited Cancel.
 */
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// ReadSensorData and ReadRegisterStatus choose connection keeping through an isKeepConection
    /// flag that defaults to false, while ReadStatus and ReadThreshold each have a separate
    /// KeepingConnection method. The first parameter of WriteThreshold is a SensorCautionThreshold
    /// named iPAddress, and no address is passed to it. ReadSegmentTempKeepingConnection and
    /// ReadThresHoldKeepingConnection select a sensor by a string sensorNo, while
    /// MoveToSensorPositionAdjustmentMode and RegisterSensorPosition take an int sensorNumber.
    /// CommunicationTest, unlike the K6cm version, takes only the device address and returns the
    /// model plus main and sub firmware versions.
    /// </summary>
    public interface IK6pmCommunicationService : ICommunicationService
    {
        /// <summary>
        /// 確認コード発行中状態を変更した際に発生する。
        /// また、通信中フラグを変更した際に発生する。
        /// </summary>
        event EventHandler OnIsInCommunicationProcessChanged;

        /// <summary>
        /// 通信中を取得する。
        /// </summary>
        bool IsInCommunicationProcess { get; }

        /// <summary>
        /// デバイス通信チェックを実行する。
        /// </summary>
        Task<CommunicationResults<(K6pmModels? modelInfo, uint? firmVersionInfoMain, uint? firmVersionInfoSub)>> CommunicationTest(IPAddress iPAddress,
            IDeviceAddress deviceAddress,
            Guid cancelId);

        /// <summary>
        /// デバイスにデバイスアドレスを書き込む。
        /// </summary>
        Task<CommunicationResults> WriteDeviceAddress(IPAddress iPAddress, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// 測定開始間隔メモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress iPAddress, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// 測定開始間隔メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteInitialSettings(IPAddress iPAddress, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// 警報メモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress iPAddress, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// 警報メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress iPAddress, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// ユニットの状態を読み込む。
        /// </summary>
        Task<CommunicationResults<List<SensorStatus>?>> ReadStatus(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// センサの現在の測定値を読み込む
        /// </summary>
        Task<CommunicationResults<ComDataBase?>> ReadSensorData(K6pm k6pm, ComDataBase cmd, Guid cancelId, bool isKeepConection = false);

        /// <summary>
        /// センサ探査モードへ移行コマンドの送信
        /// </summary>
        Task<CommunicationResults> MoveToSensorSearchMode(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// センサ登録解除モードへ移行コマンドの送信
        /// </summary>
        Task<CommunicationResults> MoveToSensorSearchModeByRegistrationCancel(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// センサ位置調整モードへ移行
        ///     センサ検索モードへ移行コマンドとは、コマンド内容が異なるだけなのでこちらも送信可能とする。
        /// </summary>
        Task<CommunicationResults> MoveToSensorPositionAdjustmentMode(IPAddress iPAddress, int sensorNumber, Guid cancelId);

        /// <summary>
        /// センサ検索コマンドの送信
        /// </summary>
        Task<CommunicationResults> ReflectSensorSearchResult(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// モニタリングモードへ移行コマンドの送信
        /// </summary>
        Task<CommunicationResults> MoveToMonitoringMode(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// 最大温度リセットコマンドの送信
        /// </summary>
        Task<CommunicationResults> ResetMaxTemperature(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// センサ位置登録(送信先はデバイスにはならない)
        /// </summary>
        Task<CommunicationResults> RegisterSensorPosition(IPAddress iPAddress, int sensorNumber, Guid cancelId);

        /// <summary>
        /// 温度列の現在値を取得する。
        /// </summary>
        Task<CommunicationResults<CellTempList?>> ReadCellTempListKeepingConnection(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// センサ番号ごとの測定値を取得する。
        /// </summary>
        Task<CommunicationResults<SegmentTemp?>> ReadCurrentSensorSegmentTempKeepingConnection(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// センサ登録状態確認の読み込み
        /// </summary>
        Task<CommunicationResults<SensorKindReg?>> ReadRegisterStatus(K6pm k6pm, Guid cancelId, bool isKeepConection = false);

        /// <summary>
        /// しきい値メモリの読み込み
        /// </summary>
        Task<CommunicationResults<SensorCautionThreshold?>> ReadThreshold(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// しきい値メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteThreshold(SensorCautionThreshold iPAddress, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// モニタリングを行う
        /// しきい値を取得する
        /// </summary>
        Task<CommunicationResults<StatusBase?>> ReadStatusKeepingConnection(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// モニタリングを行う
        /// 温度列の現在値を取得する。
        /// </summary>
        Task<CommunicationResults<SegmentTemp?>> ReadSegmentTempKeepingConnection(K6pm k6pm, string sensorNo, Guid cancelId);

        /// <summary>
        /// モニタリングを行う
        /// 現在設定されているしきい値を取得する。
        /// </summary>
        Task<CommunicationResults<SensorCautionThreshold?>> ReadThresHoldKeepingConnection(K6pm k6pm, string sensorNo, Guid cancelId);
    }
}
