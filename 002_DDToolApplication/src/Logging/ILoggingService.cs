using DDTool.Application.Common.Interface;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Analysis;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.Logging
{
    /// <summary>
    /// ロギング処理を扱うサービスのインタフェース
    /// </summary>
    public interface ILoggingService : IApplicationService
    {
        /// <summary>
        /// ロギング出力の結果
        /// スレッドにより非同期処理されているので、UI側から強制終了を指示する
        /// </summary>
        (IMonitoringDevice device, bool isCanceled)? CanContinue { get; set; }

        /// <summary>
        /// 状態監視器(K7DD)でmdbファイルの更新が行われた後に発生するイベント
        /// </summary>
        event EventHandler? OnIsProcessingChenged;

        /// <summary>
        /// ロギングデータが記録された後に発生するイベント
        /// </summary>
        event EventHandler<(IMonitoringDevice, bool)>? OnLoggingDataUpdated;

        /// <summary>
        /// ロギング中かどうか
        /// </summary>
        bool IsProcessing { get; set; }

        /// <summary>
        /// ロギング出力先のフォルダが存在するかどうか
        /// </summary>
        /// <param name="device">状態監視器</param>
        /// <returns>ロギング出力先のフォルダが存在する殻どうか(存在する場合はtrue)</returns>
        bool LoggingDataLocationExisted(IMonitoringDevice device);

        /// <summary>
        /// ロギング出力先の取得(ロギング出力先フォルダ)
        /// </summary>
        /// <param name="device">状態監視器</param>
        /// <returns>ロギング出力先</returns>
        string GetLoggingDataLocation(IMonitoringDevice device);

        /// <summary>
        /// ロギング対象が存在するかどうか
        /// </summary>
        /// <returns>ロギング対象が存在するかどうか(存在する場合はtrue)</returns>
        bool HasLoggingTarget();

        /// <summary>
        /// ロギングで使用する機械計測器リストを返却する
        /// </summary>
        /// <returns>ロギングする機械計測器の一覧</returns>
        List<MachineAndMonitoringDevice> GetLoggingTargetMachineAndDevices();

        /// <summary>
        /// ロギングで使用する計測器リストを返却する
        /// </summary>
        /// <returns>ロギングする計測器の一覧</returns>
        List<IMonitoringDevice> GetLoggingTargetDevices();

        /// <summary>
        /// ロギング対象の特徴量を更新する
        /// </summary>
        /// <param name="loggingInfo">ロギング関連情報</param>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="voltageFeatures">電圧FFT特徴量一覧</param>
        /// <param name="currentFeatures">電流FFT特徴量一覧</param>
        /// <param name="otherFeatures">通信計測特徴量一覧</param>
        void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, Domain.MonitoringDevice.K7DD.K7dd k7dd, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> otherFeatures);

        /// <summary>
        /// ロギング対象の特徴量を更新する
        /// </summary>
        /// <param name="loggingInfo">ロギング関連情報</param>
        /// <param name="km">状態監視器(KM)</param>
        /// <param name="voltageFeatures">電圧FFT特徴量一覧</param>
        /// <param name="currentFeatures">電流FFT特徴量一覧</param>
        /// <param name="otherFeatures">通信計測特徴量一覧</param>
        void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, Domain.MonitoringDevice.KM.Km km, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> otherFeatures);

        /// <summary>
        /// ロギング対象の特徴量を更新する
        /// </summary>
        /// <param name="loggingInfo">ロギング関連情報</param>
        /// <param name="k7dd">状態監視器(K7DD)</param>
        /// <param name="features">指定する特徴量</param>
        void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, Domain.MonitoringDevice.K7DD.K7dd k7dd, IEnumerable<IFeatures> features);

        /// <summary>
        /// ロギング開始前の事前準備
        /// </summary>
        /// <param name="targetDevices">ロギング対象の計測器</param>
        void PrepareBeforeLogging(List<IMonitoringDevice> targetDevices);

        /// <summary>
        /// ロギング開始
        /// </summary>
        /// <param name="targetDevice">ロギング対象の計測器</param>
        /// <param name="interval">ロギング間隔</param>
        /// <returns>通信結果(異常ありの場合はメッセージ)</returns>
        Task<CommunicationResults<Exception>> StartLogging(IMonitoringDevice targetDevice, TimeSpan interval);

        /// <summary>
        /// ロギング停止
        /// </summary>
        void StopLogging();

        /// <summary>
        /// ロギング間隔に対する注意が必要かどうか
        /// </summary>
        /// <typeparam name="T">TimeSpan、LoggingIntervalSpan</typeparam>
        /// <param name="interval">ロギング間隔</param>
        /// <returns>注意が必要な場合はtrue、その他はfalse</returns>
        bool NeedLoggingIntervalPrecaution<T>(T interval);

        /// <summary>
        /// 機械計測器に状態監視器からの接続があるかどうか(1つでも状態監視器からの接続があればtrue)
        /// </summary>
        /// <param name="deviceId">状態監視機IDが未設定のもの(未設定状態で状態監視器から送信できるため)</param>
        /// <returns>機械計測器に状態監視器からの接続がある場合はtrue、その他はfalse</returns>
        bool IsConnectDevice(string deviceId);
    }

    /// <summary>
    /// ロギングの出力先
    /// </summary>
    public enum LoggingTargetTypes
    {
        /// <summary>
        /// 項目一覧画面
        /// </summary>
        AllFeatures,

        /// <summary>
        /// 特徴量分析結果画面
        /// </summary>
        FeaturesAnalysisResults,

        /// <summary>
        /// アラーム設定画面
        /// </summary>
        AlarmSettings,
    }
}
