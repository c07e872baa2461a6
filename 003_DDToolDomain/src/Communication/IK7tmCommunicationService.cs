/*
 * Declares the K7tm device operations on top of ICommunicationService, each addressed by IPAddress
 * and a unit id byte with a Guid cancelId for the inherited Cancel. Initial settings, reference
 * resistance settings and alarm settings are read and written in pairs through a K7tm object.
 * Reference resistance registration is started and stopped by a separate pair of calls, both
 * defaulting to channelIndex 0. ReadStatusKeepingConnection defaults to channel 1, and
 * ReadChannelStatuses requires the channel to be given. ReadLog takes the K7tm object.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// This interface shares the OnIsInCommunicationProcessChenged spelling of the K7dd and K7ge
    /// services. ReadValuesAsync is the only method here that takes a raw start address and element
    /// count, and it returns ushort[] where IModbusTcpClient.ReadAsync returns byte[].
    /// ReadStatusKeepingConnection takes K7tmStatusTypes rather than the StatusTypes used by K7dd
    /// and K7ge. ReadFeaturesCurrentValueKeepingConnection returns a short.
    /// </summary>
    public interface IK7tmCommunicationService : ICommunicationService
    {
        /// <summary>
        /// 確認コード発行中状態を変更した際に発生する。
        /// また、通信中フラグを変更した際に発生する。
        /// </summary>
        event EventHandler OnIsInCommunicationProcessChenged;

        /// <summary>
        /// 通信中を取得する。
        /// </summary>
        bool IsInCommunicationProcess { get; }

        /// <summary>
        /// デバイス通信チェックを実行する。
        /// </summary>
        Task<CommunicationResults<(K7tmModels? deviceKindResult, uint? ReceivedAddress, uint? ReceivedNetworkMask)>> CommunicationTest(IPAddress iPAddress,
            byte unitId,
            Guid cancelId);

        /// <summary>
        /// 基本情報の読み込み
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress iPAddress, byte unitId, K7tm device,
           Guid cancelId);

        /// <summary>
        /// 基本情報の書き込み
        /// </summary>
        Task<CommunicationResults> WriteInitialSettings(IPAddress iPAddress, byte unitId, K7tm device,
            Guid cancelId);

        /// <summary>
        /// 基準抵抗値情報の読み込み
        /// </summary>
        Task<CommunicationResults> ReadReferenceResistanceSettings(IPAddress iPAddress, byte unitId, K7tm device,
           Guid cancelId);

        /// <summary>
        /// 基準抵抗値メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteReferenceResistanceSettings(IPAddress iPAddress, byte unitId, K7tm device,
            Guid cancelId);

        /// <summary>
        /// 警報メモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress iPAddress, byte unitId, K7tm device,
            Guid cancelId);

        /// <summary>
        /// 警報メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress iPAddress, byte unitId, K7tm device,
            Guid cancelId);

        /// <summary>
        /// モニタリングを行う
        /// 状態メモリから値を読み込む。
        /// ソケットを切断しない。
        /// </summary>
        Task<CommunicationResults<StatusBase?>> ReadStatusKeepingConnection(IPAddress iPAddress, byte unitId, K7tmStatusTypes statusType,
            Guid cancelId, int channelIndex = 1);

        /// <summary>
        /// 接続を保持した状態で特徴量の現在値を取得する。
        /// </summary>
        Task<CommunicationResults<short>> ReadFeaturesCurrentValueKeepingConnection(IPAddress iPAddress, byte unitId, int featureId, int channelIndex, Guid cancelId);

        /// <summary>
        /// 最大最小メモリのクリア
        /// </summary>
        Task<CommunicationResults> ClearMaxMinValues(IPAddress iPAddress, byte unitId, Guid cancelId);

        /// <summary>
        /// 推定動作最大最小値メモリの読み込み
        /// </summary>
        Task<CommunicationResults<(List<double>? maxValues, List<double>? minValues)>> ReadMaxMinValues(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId);

        /// <summary>
        /// 登録抵抗値データの登録処理を開始
        /// </summary>
        Task<CommunicationResults> StartRegistrationReferenceResistance(IPAddress iPAddress,
          byte unitId,
          Guid cancelId,
          int channelIndex = 0);

        /// <summary>
        /// 登録抵抗値データの登録処理を完了
        /// </summary>
        Task<CommunicationResults> StopRegistrationReferenceResistance(IPAddress iPAddress,
          byte unitId,
          Guid cancelId,
          int channelIndex = 0);

        /// <summary>
        /// 各CHの状態を更新する。
        /// </summary>
        Task<CommunicationResults> ReadChannelStatuses(IPAddress iPAddress, byte unitId, K7tm device, Guid cancelId, int channelIndex);

        /// <summary>
        /// 測定値を取得する。
        /// </summary>
        Task<CommunicationResults<ushort[]?>> ReadValuesAsync(IPAddress iPAddress, byte unitId,
            ushort dataAddress, ushort numberOfElement,
            Guid cancelId);

        /// <summary>
        /// 温度ログを取得する
        /// </summary>
        Task<CommunicationResults> ReadLog(IPAddress iPAddress, byte unitId, K7tm device,
            Guid cancelId);
    }
}
