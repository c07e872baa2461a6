/*
 * Declares the K6cm device operations on top of ICommunicationService, which supplies connect,
 * disconnect, cancel and log capture. Every method takes the target IPAddress and a Guid cancelId,
 * the same kind of id the inherited Cancel takes. The device address is only written, while
 * initial, trigger and alarm settings come in read/write pairs on a K6cm object. Unlike the K7
 * services, no unit id byte is passed.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// Changes to IsInCommunicationProcess are announced through OnIsInCommunicationProcessChanged.
    /// CommunicationTest takes both a device address and the K6cm object, and returns the model and
    /// the firmware major and minor versions as nullable values. ReadStatusKeepingConnection reads
    /// channel 1 unless channelIndex is given. ReadFeaturesCurrentValueKeepingConnection returns a
    /// short, while ReadMaxMinValues returns lists of doubles.
    /// </summary>
    public interface IK6cmCommunicationService : ICommunicationService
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
        Task<CommunicationResults<(K6cmModels? model, uint? firmMajorVersion, uint? firmMinorVersion)>> CommunicationTest(IPAddress iPAddress,
            MonitoringDevice.IDeviceAddress DeviceAddress,
            K6cm k6cm,
            Guid cancelId);

        /// <summary>
        /// デバイスにデバイスアドレスを書き込む。
        /// </summary>
        Task<CommunicationResults> WriteDeviceAddress(IPAddress iPAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// 測定データメモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// 測定データメモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteInitialSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// トリガーメモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteTriggerSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// トリガーメモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadTriggerSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId);


        /// <summary>
        /// 警報メモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// 警報メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress iPAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// モニタリングを行う
        /// 温度計測メモリから値を読み込む。
        /// ソケットを切断しない。
        /// </summary>
        Task<CommunicationResults<StatusBase?>> ReadStatusKeepingConnection(IPAddress iPAddress, K6cmModels k6CmModels, K6cmStatusTypes statusType, Guid cancelId, int channelIndex = 1);

        /// <summary>
        /// 接続を保持した状態で特徴量の現在値を取得する。
        /// </summary>
        Task<CommunicationResults<short>> ReadFeaturesCurrentValueKeepingConnection(IPAddress iPAddress, int featureId, int channelIndex, Guid cancelId);

        /// <summary>
        /// 最大最小メモリのクリア
        /// </summary>
        Task<CommunicationResults> ClearMaxMinValues(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// 温度最大最小値メモリの読み込み
        /// </summary>
        Task<CommunicationResults<(List<double>? maxValues, List<double>? minValues)>> ReadMaxMinValues(IPAddress iPAddress, K6cm k6cm, Guid cancelId);
    }
}
