/*
 * Polls the Km relay's measurements and status about once a second while the screen is open, keeps
 * the latest results for display and builds the alarm text. It also offers a software reset
 * command that stops polling first. OnShown builds the measurement list from the relay's wiring
 * and circuit settings and starts the polling loop on a background task. OnClosed and the reset
 * both call CancelAll. The loop, CancelAll and the reset share the token source, the connection
 * flag and the monitoring cancel id. RecentStatus is also written and cleared by
 * KmInitialSettingsService.
 */
using DDTool.Application.Communication;
using DDTool.Application.Common.Command;
using DDTool.Application.SecureCommunication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.KM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DDTool.Application.Settings.BasicSettings.KM
{
    /// <summary>
    /// 過電流地絡継電器の計測と警報
    /// </summary>
    public class KmMeasurementsAndAlarm
    {
        /// <summary>
        /// 監視の取得の間隔
        /// </summary>
        private static readonly TimeSpan monitoringInterval = new TimeSpan(0, 0, 1);

        /// <summary>
        /// モドバス通信サービス
        /// </summary>
        private readonly IModbusCommunicationService modbusCommunicationService;

        /// <summary>
        /// 過電流地絡継電器通信サービス
        /// </summary>
        private readonly IKmCommunicationService kmCommunicationService;

        /// <summary>
        /// 通信サービス
        /// </summary>
        private readonly CommunicationService communicationService;

        /// <summary>
        /// セキュア通信サービス
        /// </summary>
        private readonly SecureCommunicationService secureCommunicationService;

        /// <summary>
        /// 過電流地絡継電器
        /// </summary>
        private readonly Km km;

        /// <summary>
        /// 監視用のキャンセルトークンソース
        /// </summary>
        private CancellationTokenSource? cancellationTokenSourceForMonitoring;

        /// <summary>
        /// 監視処理で通信接続済みかどうかのフラグ
        /// </summary>
        private bool isConnectedForMonitoring;

        /// <summary>
        /// 監視時のキャンセルトークンに対応するキャンセルID
        /// </summary>
        private Guid cancelIdForMonitoring;

        /// <summary>
        /// ソフトウェアリセットを実行中かどうか
        /// </summary>
        private bool isExecutingSoftwareReset;

        /// <summary>
        /// 更新されたイベント
        /// </summary>
        public event EventHandler? Updated;

        /// <summary>
        /// 計測情報の条件
        /// </summary>
        private IReadOnlyList<KmMeasurements> monitoringMeasurementsInfo = new List<KmMeasurements>();

        /// <summary>
        /// 最新の計測情報
        /// </summary>
        public KmMonitoringMeasurements? RecenctMeasurements { get; private set; }

        /// <summary>
        /// 最新の状態情報
        /// </summary>
        internal KmStatus? RecentStatus { get; set; }

        /// <summary>
        /// 警報メッセージ
        /// </summary>
        public string AllAlarmMessage => GetAllAlarmMessage();

        /// <summary>
        /// ソフトウェアリセットコマンド
        /// </summary>
        public ApplicationServiceCommand SoftwareReset { get; }

        /// <summary>
        /// <see cref="KmMeasurementsAndAlarm"/>クラスの新しいインスタンスを作成
        /// </summary>
        /// <param name="userInteractionService">ユーザーインタラクション</param>
        /// <param name="modbusCommunicationService">モドバス通信サービス</param>
        /// <param name="kmCommunicationService">過電流地絡継電器通信サービス</param>
        /// <param name="km">過電流地絡継電器</param>
        /// <param name="methodForShowMeasurementsAndAlarmConfirmation">計測と警報を画面で確認するためのメソッド</param>
        internal KmMeasurementsAndAlarm(IUserInteractionService userInteractionService, IModbusCommunicationService modbusCommunicationService, IKmCommunicationService kmCommunicationService, Km km, Action methodForShowMeasurementsAndAlarmConfirmation)
        {
            this.modbusCommunicationService = modbusCommunicationService;
            this.kmCommunicationService = kmCommunicationService;

            communicationService = new CommunicationService(userInteractionService);
            secureCommunicationService = new SecureCommunicationService(userInteractionService);

            this.km = km;

            // One cancelId is created here and captured, so every reset request uses the same id.
            var cancelId = Guid.NewGuid();
            // The command is disabled from the start of a reset until the reset's completion
            // callback clears isExecutingSoftwareReset.
            SoftwareReset = new ApplicationServiceCommand(() => ActionForSoftwareReset(this.km, methodForShowMeasurementsAndAlarmConfirmation, cancelId), () => !isExecutingSoftwareReset);
        }

        /// <summary>
        /// 画面が表示されたときの処理
        /// </summary>
        public void OnShown()
        {
            try
            {
                var infos = new List<KmMeasurements>();
                // The measurement list depends on the phase-and-wire type and on circuits B to D,
                // read when the screen is shown; later setting changes take effect only on the
                // next OnShown.
                infos.AddRange(KmFeaturesSource.GetVoltageMeasurements(km.PhaseAndWireType));
                infos.AddRange(KmFeaturesSource.GetCurrentMeasurements(km.PhaseAndWireType, km.CircuitBOnOff, km.CircuitCOnOff, km.CircuitDOnOff));
                infos.AddRange(KmFeaturesSource.GetOtherLoggingMeasurements(km.PhaseAndWireType, km.CircuitBOnOff, km.CircuitCOnOff, km.CircuitDOnOff));
                monitoringMeasurementsInfo = infos;

                // A new token source is made on each show; the token given to Task.Run only stops
                // the start if already cancelled, so the loop checks the source itself.
                cancellationTokenSourceForMonitoring = new CancellationTokenSource();
                Task.Run(() => StartMonitoringAsync(), cancellationTokenSourceForMonitoring.Token);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 画面が閉じられたときの処理
        /// </summary>
        public void OnClosed()
        {
            CancelAll();
        }

        /// <summary>
        /// 監視処理を開始
        /// </summary>
        /// <returns>Taskオブジェクト</returns>
        private async Task StartMonitoringAsync()
        {
            // Each run starts unconnected with a new cancel id, which CancelAll later uses to
            // disconnect and cancel requests.
            isConnectedForMonitoring = false;
            cancelIdForMonitoring = Guid.NewGuid();

            // The comparison with false also ends the loop when the token source is null.
            while (cancellationTokenSourceForMonitoring?.IsCancellationRequested == false)
            {
                var startedDateTime = DateTime.Now;

                // A connection is attempted only while unconnected; a failed read below sets the
                // flag false, so the next iteration reconnects.
                if (!isConnectedForMonitoring)
                {
                    isConnectedForMonitoring = await modbusCommunicationService.ConnectAsync(km.IpAddress, cancelIdForMonitoring);
                }

                if (isConnectedForMonitoring)
                {
                    isConnectedForMonitoring = await GetAndStoreMeasurementsAndAlarm();
                }

                var finishedDateTime = DateTime.Now;
                var thisTimesMonitoringInterval = finishedDateTime - startedDateTime;
                // An iteration that took one second or more starts the next one at once, with no
                // wait.
                if (thisTimesMonitoringInterval >= monitoringInterval)
                {
                    continue;
                }

                // Example: started at 0.000 s and finished at 0.300 s gives a 700 ms wait, so
                // iterations start about one second apart.
                var waitTime = (startedDateTime + monitoringInterval) - finishedDateTime;
                try
                {
                    // Cancellation during the wait throws, which is caught; the loop condition
                    // then ends the loop.
                    await Task.Delay(waitTime, cancellationTokenSourceForMonitoring.Token);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 計測と状態の情報を取得して保存する
        /// </summary>
        /// <returns>成功した場合はtrue</returns>
        private async Task<bool> GetAndStoreMeasurementsAndAlarm()
        {
            try
            {
                // Reads over the connection opened by the loop, using the measurement list built
                // in OnShown.
                var result = await kmCommunicationService.ReadMeasurementsAndStatusKeepingConnection(km.IpAddress, monitoringMeasurementsInfo, cancelIdForMonitoring);
                // Any error, cancellation or missing payload returns false and keeps the previous
                // values.
                if (result.IsAnyErrorOccured || result.IsCanceled || result.Option == null)
                {
                    return false;
                }

                // Item1 holds the measurements and Item2 the status; Updated may be raised on a
                // thread-pool thread because the loop runs under Task.Run.
                RecenctMeasurements = result.Option.Value.Item1;
                RecentStatus = result.Option.Value.Item2;

                Updated?.Invoke(this, EventArgs.Empty);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ソフトウェアリセットを実行のアクション
        /// </summary>
        /// <param name="km">過電流地絡継電器</param>
        /// <param name="methodForShowMeasurementsAndAlarmConfirmation">計測と警報を画面で確認するためのメソッド</param>
        /// <param name="cancelId">キャンセルID</param>
        private void ActionForSoftwareReset(Km km, Action methodForShowMeasurementsAndAlarmConfirmation, Guid cancelId)
        {
            // The flag is set first so the command is disabled, then polling is stopped and its
            // connection closed before the reset request is sent.
            isExecutingSoftwareReset = true;

            CancelAll();

            // The completion callback re-enables the command and calls the screen's method;
            // polling is not restarted here.
            secureCommunicationService.WriteForPasswordProtectableDevice(kmCommunicationService, km.IpAddress, 1, km, () => kmCommunicationService.OrderToSoftwareReset(km.IpAddress, cancelId), cancelId, () =>
            {
                kmCommunicationService.Cancel(cancelId);
            }, true, () =>
            {
                isExecutingSoftwareReset = false;
                methodForShowMeasurementsAndAlarmConfirmation.Invoke();
            }, false);

            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 警報メッセージの全体を取得
        /// </summary>
        /// <returns>警報メッセージ</returns>
        private string GetAllAlarmMessage()
        {
            // With no status yet, or with one cleared by a settings write, the alarm text is empty
            // rather than the no-alarm message.
            if (RecentStatus == null)
            {
                return string.Empty;
            }

            var messages = Km.GetAlarmMessages(RecentStatus);
            if (!messages.Any())
            {
                return Properties.Resources.MessageForKmAlarmNotOccurred;
            }
            else
            {
                var startMessage = Properties.Resources.MessageForKmAlarmClear;
                var separator = Environment.NewLine + Environment.NewLine;
                // Example: two messages give the clear header, a blank line, the first message, a
                // blank line, then the second message.
                var alarmMessages = string.Join(separator, messages);

                return startMessage + separator + alarmMessages;
            }
        }

        /// <summary>
        /// すべて中断する
        /// </summary>
        private void CancelAll()
        {
            // The token is cancelled first so the loop stops, then Modbus is disconnected and
            // outstanding relay requests are cancelled under the monitoring id; exceptions in this
            // sequence are ignored.
            try
            {
                cancellationTokenSourceForMonitoring?.Cancel();
                modbusCommunicationService.Disconnect(km.IpAddress, cancelIdForMonitoring);
                isConnectedForMonitoring = false;
                kmCommunicationService.Cancel(cancelIdForMonitoring);
                cancellationTokenSourceForMonitoring?.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
