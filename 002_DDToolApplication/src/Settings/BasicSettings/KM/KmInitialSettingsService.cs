/*
 * Holds the editable initial settings of one Km relay for a settings screen and drives reading
 * them, writing them in two stages, reading status, resetting to defaults and marking setup
 * complete. Each property setter ignores unchanged values and asks the monitoring device service
 * whether the change needs confirmation. It may then prompt the user, and ends in ModifySettings,
 * which applies the change through that service. A write runs the first stage, then the finished
 * handler starts the second stage, and the second success starts ReadStatus. The
 * anyParametersIsNotChangedAfterCommunicationSucceeded flag turns true only after a successful
 * read and is cleared by every edit or new write; it gates confirmation and completion. Nearly
 * every path raises Updated so a bound view re-reads the values.
 */
using DDTool.Application.Communication;
using DDTool.Application.Common.Command;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Properties;
using DDTool.Application.SecureCommunication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using System;

namespace DDTool.Application.Settings.BasicSettings.KM
{
    /// <summary>
    /// 過電流地絡継電器の初期設定の機能を提供
    /// </summary>
    public class KmInitialSettingsService : IKmInitialSettingsService
    {
        /// <summary>
        /// 監視装置に対してのアプリケーションサービスを提供する機能
        /// </summary>
        private readonly IMonitoringDeviceService monitoringDeviceService;

        /// <summary>
        /// ユーザーインタラクション
        /// </summary>
        private readonly IUserInteractionService userInteractionService;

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
        /// 機器と端末の関係機能に対応する関係のID
        /// </summary>
        private readonly Guid machineAndDeviceId;

        /// <summary>
        /// 過電流地絡継電器
        /// </summary>
        private readonly Km km;

        /// <summary>
        /// いずれかのパラメーターが通信成功後に値の変更が行われていないかどうか
        /// </summary>
        private bool anyParametersIsNotChangedAfterCommunicationSucceeded;

        /// <summary>
        /// 初回の書込み処理かどうか
        /// </summary>
        private bool isFirstWriting;

        /// <summary>
        /// 更新されたイベント
        /// </summary>
        public event EventHandler? Updated;

        /// <summary>
        /// 相線式
        /// </summary>
        public PhaseAndWireTypes PhaseAndWireType
        {
            get => km.PhaseAndWireType;
            set
            {
                // Setting the current value does nothing: there is no prompt, no write and no
                // Updated, and the completion flag is kept.
                if (value == km.PhaseAndWireType)
                {
                    return;
                }

                // When confirmation is needed, the change is applied only from the yes branch of
                // the dialog.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<Km>(km, nameof(Km.PhaseAndWireType), value))
                {
                    // The phase-and-wire type and the circuit B to D on/off setters prompt with
                    // the KM-specific caution text, while OnValueSet uses a different caution
                    // resource.
                    AskCriticalSettingsChange(() => ModifySettings(nameof(Km.PhaseAndWireType), value));
                    return;
                }

                ModifySettings(nameof(Km.PhaseAndWireType), value);
            }
        }

        /// <summary>
        /// 回路Bの使用非使用
        /// </summary>
        public CircuitOnOff CircuitBOnOff
        {
            get => km.CircuitBOnOff;
            set
            {
                if (value == km.CircuitBOnOff)
                {
                    return;
                }

                // Same pattern as PhaseAndWireType: skip if unchanged, confirm if the service
                // requires it, otherwise apply at once.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<Km>(km, nameof(Km.CircuitBOnOff), value))
                {
                    AskCriticalSettingsChange(() => ModifySettings(nameof(Km.CircuitBOnOff), value));
                    return;
                }

                ModifySettings(nameof(Km.CircuitBOnOff), value);
            }
        }

        /// <summary>
        /// 回路Cの使用非使用
        /// </summary>
        public CircuitOnOff CircuitCOnOff
        {
            get => km.CircuitCOnOff;
            set
            {
                if (value == km.CircuitCOnOff)
                {
                    return;
                }

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<Km>(km, nameof(Km.CircuitCOnOff), value))
                {
                    AskCriticalSettingsChange(() => ModifySettings(nameof(Km.CircuitCOnOff), value));
                    return;
                }

                ModifySettings(nameof(Km.CircuitCOnOff), value);
            }
        }

        /// <summary>
        /// 回路Dの使用非使用
        /// </summary>
        public CircuitOnOff CircuitDOnOff
        {
            get => km.CircuitDOnOff;
            set
            {
                if (value == km.CircuitDOnOff)
                {
                    return;
                }

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<Km>(km, nameof(Km.CircuitDOnOff), value))
                {
                    AskCriticalSettingsChange(() => ModifySettings(nameof(Km.CircuitDOnOff), value));
                    return;
                }

                ModifySettings(nameof(Km.CircuitDOnOff), value);
            }
        }

        /// <summary>
        /// 回路Aの地絡CTの種類
        /// </summary>
        public CtTypes CircuitACtType { get => km.CircuitACtType; set => OnValueSet(nameof(Km.CircuitACtType), value, CircuitACtType != value); }

        /// <summary>
        /// 回路Bの地絡CTの種類
        /// </summary>
        public CtTypes CircuitBCtType { get => km.CircuitBCtType; set => OnValueSet(nameof(Km.CircuitBCtType), value, CircuitBCtType != value); }

        /// <summary>
        /// 回路Cの地絡CTの種類
        /// </summary>
        public CtTypes CircuitCCtType { get => km.CircuitCCtType; set => OnValueSet(nameof(Km.CircuitCCtType), value, CircuitCCtType != value); }

        /// <summary>
        /// 回路Dの地絡CTの種類
        /// </summary>
        public CtTypes CircuitDCtType { get => km.CircuitDCtType; set => OnValueSet(nameof(Km.CircuitDCtType), value, CircuitDCtType != value); }

        /// <summary>
        /// 回路Aの電圧入力選択
        /// </summary>
        public VoltageSelectedTypes CircuitAVoltageSelectedType { get => km.CircuitAVoltageSelectedType; set => OnValueSet(nameof(Km.CircuitAVoltageSelectedType), value, CircuitAVoltageSelectedType != value); }

        /// <summary>
        /// 回路Bの電圧入力選択
        /// </summary>
        public VoltageSelectedTypes CircuitBVoltageSelectedType { get => km.CircuitBVoltageSelectedType; set => OnValueSet(nameof(Km.CircuitBVoltageSelectedType), value, CircuitBVoltageSelectedType != value); }

        /// <summary>
        /// 回路Cの電圧入力選択
        /// </summary>
        public VoltageSelectedTypes CircuitCVoltageSelectedType { get => km.CircuitCVoltageSelectedType; set => OnValueSet(nameof(Km.CircuitCVoltageSelectedType), value, CircuitCVoltageSelectedType != value); }

        /// <summary>
        /// 回路Dの電圧入力選択
        /// </summary>
        public VoltageSelectedTypes CircuitDVoltageSelectedType { get => km.CircuitDVoltageSelectedType; set => OnValueSet(nameof(Km.CircuitDVoltageSelectedType), value, CircuitDVoltageSelectedType != value); }

        /// <summary>
        /// VT比
        /// </summary>
        public QuantityParameter VtRatio => km.VtRatio;

        /// <summary>
        /// VT比の値
        /// </summary>
        public double VtRatioValue { get => km.VtRatio.ValueAsDecimal; set => OnValueSet(nameof(Km.VtRatio), value, VtRatioValue != value); }

        /// <summary>
        /// 初期設定の確定と警報の消去が実行できるかどうか
        /// </summary>
        public bool CanExecuteToConfirmSettingsAndAlarm => anyParametersIsNotChangedAfterCommunicationSucceeded;

        /// <summary>
        /// 警報が発生しているかどうか
        /// </summary>
        public bool AlarmOccurring => MeasurementsAndAlarm.RecentStatus != null && (MeasurementsAndAlarm.RecentStatus.VrOpenPhaseWarning
            || MeasurementsAndAlarm.RecentStatus.VsOpenPhaseWarning || MeasurementsAndAlarm.RecentStatus.VtOpenPhaseWarning
            || MeasurementsAndAlarm.RecentStatus.InputFrequencyWarning || MeasurementsAndAlarm.RecentStatus.PhaseSequeceWarning
            || MeasurementsAndAlarm.RecentStatus.NegativeActivePowerWarning);

        /// <summary>
        /// 計測と警報
        /// </summary>
        public KmMeasurementsAndAlarm MeasurementsAndAlarm { get; }

        /// <summary>
        /// 設定読込コマンド
        /// </summary>
        public ApplicationServiceCommand SettingsRead { get; }

        /// <summary>
        /// 設定書込みコマンド
        /// </summary>
        public ApplicationServiceCommand SettingsWrite { get; }

        /// <summary>
        /// 初期値設定コマンド
        /// </summary>
        public ApplicationServiceCommand DefaultValuesSet { get; }

        /// <summary>
        /// 設定完了コマンド
        /// </summary>
        public ApplicationServiceCommand SettingsCompletion { get; }

        /// <summary>
        /// <see cref="KmInitialSettingsService"/>クラスの新しいインスタンスを作成
        /// </summary>
        /// <param name="communicationServices">通信サービスのコンテナー</param>
        /// <param name="monitoringDeviceService">監視装置に対してのアプリケーションサービスを提供する機能</param>
        /// <param name="userInteractionService">ユーザーインタラクション</param>
        /// <param name="machineAndDeviceId">機器と端末の関係機能に対応する関係のID</param>
        /// <param name="km">過電流地絡継電器</param>
        /// <param name="methodForShowMeasurementsAndAlarmConfirmation">計測と警報を画面で確認するためのメソッド</param>
        public KmInitialSettingsService(CommunicationServiceContainer communicationServices, IMonitoringDeviceService monitoringDeviceService, IUserInteractionService userInteractionService, Guid machineAndDeviceId, Km km, Action methodForShowMeasurementsAndAlarmConfirmation)
        {
            this.monitoringDeviceService = monitoringDeviceService;
            this.userInteractionService = userInteractionService;
            // The relay communication service comes from the shared container, while the two
            // helper services below are created for this instance around the same user interaction
            // service.
            kmCommunicationService = communicationServices.GetItem<IKmCommunicationService>();

            communicationService = new CommunicationService(this.userInteractionService);
            // Both helpers report finished writes to one handler, which chains the second write
            // stage and the status read.
            communicationService.WriteProcessFinished += OnCommunicationServiceWriteProcessFinished;

            secureCommunicationService = new SecureCommunicationService(this.userInteractionService);
            secureCommunicationService.WriteProcessFinished += OnCommunicationServiceWriteProcessFinished;

            this.machineAndDeviceId = machineAndDeviceId;
            this.km = km;

            // Read, write and default commands are disabled while the relay communication service
            // reports a communication in progress; completion uses its own rule.
            SettingsRead = new ApplicationServiceCommand(() => ExecuteSettingsRead(), () => CanCommunicate());
            // The command starts only the first write stage; the second is started from
            // OnCommunicationServiceWriteProcessFinished.
            SettingsWrite = new ApplicationServiceCommand(() => ExecuteFirstSettingsWrite(), () => CanCommunicate());
            DefaultValuesSet = new ApplicationServiceCommand(() => ExecuteDefaultValuesSet(), () => CanCommunicate());
            SettingsCompletion = new ApplicationServiceCommand(() => ExecuteSettingsCompletion(), () => CanCompleteSettings());

            var modbusCommunicationService = communicationServices.GetItem<IModbusCommunicationService>();
            // The child gets the same km and relay service, and its RecentStatus is also written
            // by ReadStatus here and read by AlarmOccurring.
            MeasurementsAndAlarm = new KmMeasurementsAndAlarm(this.userInteractionService, modbusCommunicationService, kmCommunicationService, this.km, methodForShowMeasurementsAndAlarmConfirmation);
        }

        /// <summary>
        /// 通信サービスの書込み処理が終了したときの処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント データ</param>
        private void OnCommunicationServiceWriteProcessFinished(object? sender, WriteProcessResults e)
        {
            // A cancelled or failed write revokes the device's completion mark; it does not chain
            // further stages.
            if (e == WriteProcessResults.Canceled || e == WriteProcessResults.Failed)
            {
                ((IMonitoringDevice)km).IsInitialSettingsCompleted = false;
            }
            else if (e == WriteProcessResults.Succeeded)
            {
                // The first success clears isFirstWriting, starts the second stage and returns
                // without raising Updated. The second success reaches ReadStatus instead. Example:
                // Succeeded with the flag set gives ExecuteSecondSettingsWrite, and the next
                // Succeeded gives ReadStatus.
                if (isFirstWriting)
                {
                    isFirstWriting = false;
                    ExecuteSecondSettingsWrite();
                    return;
                }
                else
                {
                    ReadStatus();
                }
            }

            // ReadStatus is async void, so it returns at its first await and this Updated fires
            // before the status arrives; ReadStatus raises Updated again when it finishes.
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 設定読込コマンドを実行
        /// </summary>
        private async void ExecuteSettingsRead()
        {
            // Cleared first so confirmation and completion stay disabled while the read runs and
            // after it fails.
            anyParametersIsNotChangedAfterCommunicationSucceeded = false;
            var cancelId = Guid.NewGuid();
            // A fresh cancelId ties the cancel callback to this read request only.
            var result = await communicationService.ExecuteCommunicationWithUserInteraction(kmCommunicationService.ReadInitialSettings(km, cancelId), () =>
            {
                kmCommunicationService.Cancel(cancelId);
            }, false);

            // A result that reports neither an error nor success leaves both the flag and the
            // completion mark unchanged and only raises Updated.
            if (result.IsAnyErrorOccured)
            {
                ((IMonitoringDevice)km).IsInitialSettingsCompleted = false;
            }
            else if (result.IsSucceeded)
            {
                // Set before the status read starts; ReadStatus sets it again only if it gets a
                // status back.
                anyParametersIsNotChangedAfterCommunicationSucceeded = true;
                ReadStatus();
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 通信実行が可能かどうか
        /// </summary>
        /// <returns>通信実行が可能かどうか</returns>
        private bool CanCommunicate()
        {
            return !kmCommunicationService.IsInCommunicationProcess;
        }

        /// <summary>
        /// 初回の設定書込みコマンドを実行
        /// </summary>
        private void ExecuteFirstSettingsWrite()
        {
            // Clearing RecentStatus makes AlarmOccurring false and the alarm text empty until a
            // new status is read.
            anyParametersIsNotChangedAfterCommunicationSucceeded = false;
            MeasurementsAndAlarm.RecentStatus = null;

            // Must be set before the write starts, because the finished handler reads it to decide
            // whether to run the second stage.
            isFirstWriting = true;

            var cancelId = Guid.NewGuid();
            // The write delegate does not open the connection itself. The last argument is false
            // here, while the second stage passes true.
            secureCommunicationService.WriteForPasswordProtectableDevice(kmCommunicationService, km.IpAddress, 1, km, () => kmCommunicationService.WriteFirstInitialSettingsWithoutConnectionOpen(km, cancelId), cancelId, () =>
            {
                kmCommunicationService.Cancel(cancelId);
            }, false, null, false);
        }

        /// <summary>
        /// 2回目の設定書込みコマンドを実行
        /// </summary>
        private void ExecuteSecondSettingsWrite()
        {
            var cancelId = Guid.NewGuid();
            // Called only from the finished handler after the first stage succeeds, with its own
            // new cancelId.
            secureCommunicationService.WriteForPasswordProtectableDevice(kmCommunicationService, km.IpAddress, 1, km, () => kmCommunicationService.WriteSecondInitialSettingsWithoutConnectionOpen(km, cancelId), cancelId, () =>
            {
                kmCommunicationService.Cancel(cancelId);
            }, false, null, true);
        }

        /// <summary>
        /// 状態を読込む
        /// </summary>
        private async void ReadStatus()
        {
            var cancelId = Guid.NewGuid();
            // The third argument is true here, while the settings read passes false. The extra
            // callback notifies the user when AlarmOccurring, which reads
            // MeasurementsAndAlarm.RecentStatus.
            var result = await communicationService.ExecuteCommunicationWithUserInteraction(kmCommunicationService.ReadStatus(km, cancelId), () =>
            {
                kmCommunicationService.Cancel(cancelId);
            }, true, () =>
            {
                if (AlarmOccurring)
                {
                    userInteractionService.Notify(Resources.NotificationForAlarmOccurring, Resources.MessageForKmAlarmOccurring, null);
                }
            });

            if (result.IsAnyErrorOccured)
            {
                ((IMonitoringDevice)km).IsInitialSettingsCompleted = false;
            }
            else if (result.IsSucceeded)
            {
                // Only a non-null status marks the settings as confirmed and replaces the alarm
                // state; a success without one leaves RecentStatus as it was, possibly null after
                // a write.
                if (result.Option != null)
                {
                    anyParametersIsNotChangedAfterCommunicationSucceeded = true;
                    MeasurementsAndAlarm.RecentStatus = result.Option;
                }
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 初期値設定コマンドを実行
        /// </summary>
        private void ExecuteDefaultValuesSet()
        {
            // The domain object applies the defaults and reports whether that resets the settings;
            // only then is the completion mark revoked.
            var willBeReset = km.SetDefaultValuesToInitialSettings();
            if (willBeReset)
            {
                ((IMonitoringDevice)km).IsInitialSettingsCompleted = false;
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 設定完了コマンドを実行
        /// </summary>
        private void ExecuteSettingsCompletion()
        {
            ((IMonitoringDevice)km).IsInitialSettingsCompleted = true;
        }

        /// <summary>
        /// 設定が完了できるかどうか
        /// </summary>
        /// <returns>設定が完了できるかどうか</returns>
        private bool CanCompleteSettings()
        {
            // Completion is allowed when the device is already marked complete or the last
            // communication succeeded with no edit since. Example: after an edit on a device not
            // yet complete, both are false and the command is disabled.
            return ((IMonitoringDevice)km).IsInitialSettingsCompleted || anyParametersIsNotChangedAfterCommunicationSucceeded;
        }

        /// <summary>
        /// 致命的な設定変更を確認する
        /// </summary>
        /// <param name="yesAction">はいのときの処理</param>
        private void AskCriticalSettingsChange(Action yesAction)
        {
            // The no branch raises Updated without changing anything, so a bound control shows the
            // old value again.
            userInteractionService.Ask(Resources.SettingsChangeConfirmation, Resources.CautionForInitialSettingsChangeForKM, yesAction, () =>
            {
                Updated?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// 値がセットされたとき
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <param name="value">値</param>
        /// <param name="willBeChanged">いずれかのパラメーターの値が変更される場合はtrue</param>
        private void OnValueSet(string propertyName, object value, bool willBeChanged)
        {
            // Callers compute willBeChanged by comparing the current and new values; for example,
            // setting VtRatioValue from 100 to 100 gives false and returns here.
            if (!willBeChanged)
            {
                return;
            }

            if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<Km>(km, propertyName, value))
            {
                // This prompt uses a different caution text from AskCriticalSettingsChange, but
                // applies the change the same way on yes.
                userInteractionService.Ask(Resources.SettingsChangeConfirmation, Resources.CautionForInitialSettingsChangeNotK7DD, () => ModifySettings(propertyName, value), () =>
                {
                    Updated?.Invoke(this, EventArgs.Empty);
                });
            }
            else
            {
                ModifySettings(propertyName, value);
            }
        }

        /// <summary>
        /// 設定値を変更する
        /// </summary>
        /// <param name="propertyName">変更するプロパティの名前</param>
        /// <param name="value">設定値</param>
        private void ModifySettings(string propertyName, object value)
        {
            // The change goes through the monitoring device service with the relation id rather
            // than being set on km directly.
            monitoringDeviceService.ModifyInitialSettings<Km>(km, propertyName, value, machineAndDeviceId);

            // Any edit invalidates the last successful communication, so confirmation and
            // completion wait for another successful read.
            anyParametersIsNotChangedAfterCommunicationSucceeded = false;

            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
