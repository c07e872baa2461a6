/*
 * Exposes a KM device's optional tariff and conversion settings for editing, and drives reading
 * them from and writing them to the device. Read, write, default-value and completion actions are
 * wrapped as ApplicationServiceCommands, and the three communication commands are enabled only
 * while the KM communication service is idle. Property setters go through OnValueSet, which may
 * ask the user to confirm before the monitoring-device service changes the trigger settings. A
 * private flag records whether the last read or write succeeded with no edit since, and together
 * with the device's IsTriggerSettingsCompleted it decides whether completion is allowed. Most
 * state changes raise Updated so listeners can refresh.
 */
using DDTool.Application.Common.Command;
using DDTool.Application.Communication;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.SecureCommunication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Domain.MonitoringDevice.KM.Settings;
using System;
using System.Threading.Tasks;

namespace DDTool.Application.Settings.BasicSettings.KM
{
    /// <summary>
    /// KMの基本設定(オプション設定)の閲覧・書き込みを担当するサービス。コミュニケーション層を保持し、コミュニケーションに関連する処理を責務とする。
    /// </summary>
    public class KmOptionalSettingsService : DefaultSecureSettings, IKmOptionalSettingsService
    {
        /// <summary>
        /// オプション設定値または設定状態が更新されたことを表す。
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// TR設定変更の確認対話の表示が必要かどうか判定するためのサービス。
        /// </summary>
        private readonly IMonitoringDeviceService monitoringDeviceService;
        /// <summary>
        /// Shows the confirmation dialog before a trigger-settings change, and is also handed to
        /// the base class and to both communication services.
        /// </summary>
        private readonly IUserInteractionService userInteractionService;
        /// <summary>
        /// 基本設定機能で使用される、KMとやり取りする機能を担当するサービス。
        /// </summary>
        private readonly IKmCommunicationService kmCommunicationService;
        /// <summary>
        /// <see cref="CommunicationService"/>。
        /// </summary>
        private readonly CommunicationService communicationService;
        /// <summary>
        /// <see cref="SecureCommunicationService"/>。
        /// </summary>
        private readonly SecureCommunicationService secureCommunicationService;
        /// <summary>
        /// 基本設定の対象であるKM。
        /// </summary>
        private readonly Km km;
        /// <summary>
        /// True only after a successful read or write with no later parameter change; it is cleared
        /// when a read or write starts and on every ModifySettings.
        /// </summary>
        private bool anyParametersIsNotChangedAfterCommunicationSucceeded;

        /// <summary>
        /// Read, write and default-value commands share CanCommunicate, while completion is gated
        /// by CanCompleteSettings.
        /// </summary>
        public ApplicationServiceCommand SettingsRead { get; }

        public ApplicationServiceCommand SettingsWrite { get; }

        public ApplicationServiceCommand DefaultValuesSet { get; }

        public ApplicationServiceCommand SettingsCompletion { get; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="communicationServices">デバイス種別ごとのコミュニケーションを担当するサービスのリスト。</param>
        /// <param name="monitoringDeviceService"><see cref="monitoringDeviceService"/></param>
        /// <param name="userInteractionService"><see cref="userInteractionService"/>。</param>
        /// <param name="km"><see cref="km"/></param>
        public KmOptionalSettingsService(CommunicationServiceContainer communicationServices, IMonitoringDeviceService monitoringDeviceService, IUserInteractionService userInteractionService, Km km) : base(userInteractionService)
        {
            this.monitoringDeviceService = monitoringDeviceService;
            this.userInteractionService = userInteractionService;
            // The KM-specific communication service is looked up from the container by its
            // interface.
            kmCommunicationService = communicationServices.GetItem<IKmCommunicationService>();
            communicationService = new CommunicationService(this.userInteractionService);
            // Both services report write results to the same handler, so completion state is kept
            // whichever service performs the write.
            communicationService.WriteProcessFinished += OnCommunicationServiceWriteProcessFinished;
            secureCommunicationService = new SecureCommunicationService(this.userInteractionService);
            secureCommunicationService.WriteProcessFinished += OnCommunicationServiceWriteProcessFinished;
            this.km = km;

            SettingsRead = new ApplicationServiceCommand(ExecuteSettingsRead, CanCommunicate);
            SettingsWrite = new ApplicationServiceCommand(ExecuteSettingsWrite, CanCommunicate);
            DefaultValuesSet = new ApplicationServiceCommand(ExecuteDefaultValuesSet, CanCommunicate);
            SettingsCompletion = new ApplicationServiceCommand(ExecuteSettingsCompletion, CanCompleteSettings);
        }

        /// <summary>
        /// トリガ設定完了の事前処理を実行する。
        /// </summary>
        /// <returns>
        /// 正常に実行され、次の処理に移ってよい場合はtrue。そうでない場合はfalse。
        /// </returns>
        async Task<bool> IKmOptionalSettingsService.PreExecuteOnSettingsCompletion()
        {
            // Delegates to the base class's completion pre-processing and passes a callback that
            // receives an id and orders a software reset at the KM's IP address without opening a
            // new connection.
            return await PreExecuteOnSettingsCompletion(kmCommunicationService, km.IpAddress, km, (id) => kmCommunicationService.OrderToSoftwareResetWithoutConnectionOpen(km.IpAddress, id));
        }

        private void OnCommunicationServiceWriteProcessFinished(object sender, WriteProcessResults e)
        {
            // A canceled or failed write clears the device's completion flag, so settings must be
            // completed again, and success marks the parameters as in sync. Other results leave
            // both flags unchanged.
            if (e == WriteProcessResults.Canceled || e == WriteProcessResults.Failed)
            {
                ((IMonitoringDevice)km).IsTriggerSettingsCompleted = false;
            }
            else if (e == WriteProcessResults.Succeeded)
            {
                anyParametersIsNotChangedAfterCommunicationSucceeded = true;
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        //通信系
        private async void ExecuteSettingsRead()
        {
            // Cleared before communicating so that a failed or canceled read cannot leave a stale
            // in-sync state.
            anyParametersIsNotChangedAfterCommunicationSucceeded = false;

            // One id ties the read to its cancel callback, so cancelling from the dialog targets
            // only this operation.
            var cancelId = Guid.NewGuid();
            var results = await communicationService.ExecuteCommunicationWithUserInteraction(kmCommunicationService.ReadOptionalSettings(km, cancelId), () => { kmCommunicationService.Cancel(cancelId); }, false);
            // Errors clear completion, and a result that is neither an error nor a success changes
            // only the flag cleared above.
            if (results.IsAnyErrorOccured)
            {
                ((IMonitoringDevice)km).IsTriggerSettingsCompleted = false;
            }
            else if (results.IsSucceeded)
            {
                anyParametersIsNotChangedAfterCommunicationSucceeded = true;
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        private bool CanCommunicate()
        {
            return !kmCommunicationService.IsInCommunicationProcess;
        }

        private void ExecuteSettingsWrite()
        {
            // The write result arrives later through OnCommunicationServiceWriteProcessFinished,
            // which sets this flag again on success.
            anyParametersIsNotChangedAfterCommunicationSucceeded = false;

            var cancelId = Guid.NewGuid();
            // The write lambda and the cancel callback use the same cancelId, so a cancel reaches
            // this write.
            secureCommunicationService.WriteForPasswordProtectableDevice(kmCommunicationService, km.IpAddress, 1, km, () => kmCommunicationService.WriteOptionalSettingsWithoutConnectionOpen(km, cancelId), cancelId, () => kmCommunicationService.Cancel(cancelId), true);
        }

        private void ExecuteDefaultValuesSet()
        {
            // Completion is reset only when the domain method reports that applying defaults
            // changed something. Updated is raised either way.
            if (km.SetDefaultValuesToTriggerSettings())
            {
                ((IMonitoringDevice)km).IsTriggerSettingsCompleted = false;
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        private void ExecuteSettingsCompletion()
        {
            ((IMonitoringDevice)km).IsTriggerSettingsCompleted = true;
        }

        private bool CanCompleteSettings()
        {
            // Completion is allowed if it is already complete, or if the device was last read or
            // written successfully with no edit since.
            return ((IMonitoringDevice)km).IsTriggerSettingsCompleted || anyParametersIsNotChangedAfterCommunicationSucceeded;
        }

        //設定値変更

        public TariffOnOff TariffOnOff
        {
            get => km.TariffOnOff;
            // The change flag makes setting the current value a no-op. For example, assigning
            // TariffOnOff its present value returns at once, with no dialog and no Updated.
            set => OnValueSet(nameof(TariffOnOff), value, TariffOnOff != value);
        }

        public CurrentTariffs CurrentTariff
        {
            get => km.CurrentTariff;
            set => OnValueSet(nameof(CurrentTariff), value, CurrentTariff != value);
        }

        public DDTool.Domain.MonitoringDevice.QuantityParameter ConversionFactor => km.ConversionFactor;

        public double ConversionFactorValue
        {
            get => km.ConversionFactor.ValueAsDecimal;
            // The change is reported under the name ConversionFactor, not ConversionFactorValue,
            // and an exact double comparison decides whether it counts as a change.
            set => OnValueSet(nameof(ConversionFactor), value, ConversionFactorValue != value);
        }

        public string ConversionDisplayUnits
        {
            get => km.ConversionDisplayUnits;
            // This setter bypasses OnValueSet: there is no confirmation and no trigger-settings
            // modification, and the in-sync flag is not cleared.
            set { km.ConversionDisplayUnits = value; Updated?.Invoke(this, EventArgs.Empty); }
        }

        private void OnValueSet(string propertyName, object value, bool willBeChanged)
        {
            if (!willBeChanged)
            {
                return;
            }

            // The monitoring-device service decides, per property and new value, whether the user
            // must confirm the change.
            if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<Km>(km, propertyName, value))
            {
                // If the user declines, Updated is still raised so that listeners re-read the
                // unchanged values from the KM.
                userInteractionService.Ask(Properties.Resources.SettingsChangeConfirmation, Properties.Resources.CautionForTriggerSettingsChangeNotK7DD, () => ModifySettings(propertyName, value), () => Updated?.Invoke(this, EventArgs.Empty));
            }
            else
            {
                ModifySettings(propertyName, value);
            }
        }

        private void ModifySettings(string propertyName, object value)
        {
            monitoringDeviceService.ModifyTriggerSettings<Km>(km, propertyName, value);
            // After any edit the device and the app may differ, so completion needs another
            // successful read or write, or an already set completion flag.
            anyParametersIsNotChangedAfterCommunicationSucceeded = false;
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
