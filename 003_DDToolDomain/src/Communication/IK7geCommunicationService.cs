/*
 * Declares the K7ge device operations on top of ICommunicationService, matching the K7dd service
 * member for member but with K7ge and K7geModels. Each method takes an IPAddress, a unit id byte
 * and a Guid cancelId that the inherited Cancel can target. Initial settings accept a null K7ge,
 * while the trigger and alarm read/write pairs need a device object. Status reads default to
 * channel 1, feature values come back as a short, and max/min values come back as lists of
 * doubles.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// The event keeps the OnIsInCommunicationProcessChenged spelling used by the K7dd service,
    /// which differs from the K6 services, so subscribers must match it exactly. CommunicationTest
    /// returns a nullable K7geModels value with the received address and network mask as nullable
    /// uints. ClearMaxMinValues takes only the address and unit id.
    /// </summary>
    public interface IK7geCommunicationService : ICommunicationService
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
        Task<CommunicationResults<(K7geModels? deviceKindResult, uint? ReceivedAddress, uint? ReceivedNetworkMask)>> CommunicationTest(IPAddress iPAddress,
            byte unitId,
            Guid cancelId);

        /// <summary>
        /// 測定最低周波数メモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress iPAddress, byte unitId, K7ge? k7ge,
           Guid cancelId);

        /// <summary>
        /// 測定最低周波数メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteInitialSettings(IPAddress iPAddress, byte unitId, K7ge? k7ge,
            Guid cancelId);

        /// <summary>
        /// トリガーメモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadTriggerSettings(IPAddress iPAddress, byte unitId, K7ge k7ge,
            Guid cancelId);

        /// <summary>
        /// トリガーメモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteTriggerSettings(IPAddress iPAddress, byte unitId, K7ge k7ge,
            Guid cancelId);

        /// <summary>
        /// 警報メモリの読み込み
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress iPAddress, byte unitId, K7ge k7ge,
            Guid cancelId);

        /// <summary>
        /// 警報メモリの書き込み
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress iPAddress, byte unitId, K7ge k7ge,
            Guid cancelId);

        /// <summary>
        /// モニタリングを行う
        /// 状態メモリから値を読み込む。
        /// ソケットを切断しない。
        /// </summary>
        Task<CommunicationResults<StatusBase?>> ReadStatusKeepingConnection(IPAddress iPAddress, byte unitId, StatusTypes statusType,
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
        /// 振動推定動作最大最小値メモリの読み込み
        /// </summary>
        Task<CommunicationResults<(List<double>? maxValues, List<double>? minValues)>> ReadMaxMinValues(IPAddress iPAddress, byte unitId, K7ge k7ge, Guid cancelId);
    }
}
