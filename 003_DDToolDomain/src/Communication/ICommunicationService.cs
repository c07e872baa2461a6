using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using System.Net;

namespace DDTool.Domain.Communication
{
    public interface ICommunicationService
    {
        /// <summary>
        /// TCP/IP接続を開始する。
        /// </summary>
        Task<bool> ConnectAsync(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// TCP/IP接続を切る。
        /// </summary>
        bool Disconnect(IPAddress iPAddress, Guid cancelId);

        /// <summary>
        /// データ記録開始前準備
        /// </summary>
        Task<CommunicationResults> PrepareForLogCapture(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId);

        /// <summary>
        /// 記録開始
        /// </summary>
        Task<CommunicationResults> StartDeviceLog(IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId);

        /// <summary>
        /// 記録停止
        /// </summary>
        Task<CommunicationResults> StopDeviceLog(IPAddress iPAddress, byte unitId, Guid cancelId);

        /// <summary>
        /// 記録完了待機のメソッド
        /// </summary>
        /// <returns>
        /// Item1 -> Trueの場合はバッファ上限で記録を完了した。 Falseの場合はユーザが記録を停止した。
        /// Item2 -> 完了しているトリガー情報 
        /// </returns>
        Task<CommunicationResults<(bool, StatusBase? triggerResponse)>> WaitLogBufferFull(IPAddress iPAddress, byte unitId, Guid cancelId);

        /// <summary>
        /// 待機を完了する(Moritorに記録開始しますか？メッセージ表示される前)
        /// </summary>
        void FinishWaitLogProcess();

        /// <summary>
        /// 振動記録追加
        /// 取得する
        /// </summary>
        Task<CommunicationResults> ReadMachineConditionData(SequentialReadModel model, IPAddress iPAddress, byte unitId, LogTypes logType, Guid cancelId);

        /// <summary>
        /// 取得を繰り返すかを判断する。
        /// </summary>
        bool CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel sequentialReadModel);
        void Cancel(Guid cancelId);

        /// <summary>
        /// 記録時、取得を中断するをクリック時に記録繰り返しを中止する処理
        /// </summary>
        void CancelRepetitionProcess(Guid cancelId);
    }
}
